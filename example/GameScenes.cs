// Builds each scene's objects as the game's scenes hold them (the scenes are not written here):
// the boot scene, and on each load the main menu's options or the game.
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
	public class MenuScene
	{
		public Slider music;
		public Slider sfx;
		public Toggle extraLight;
	}

	public class GameScene
	{
		public GameObject submarine;
		public Submarine sub;
		public AudioSource audio;
		public GameObject pauseMenu;
		public Text health, oxygen, sonar, sonarCount;
		public Image healthCircle, oxygenCircle, sonarCircle;
		public GameObject sonarContainer, sonarFilterV;
		public GameObject camera;
		public GameObject activeMaps;
	}

	public static class GameScenes
	{
		public static AudioMixer mixer;
		public static MenuScene menu;
		public static GameScene game;

		// A fresh start of the player: the boot scene with the Settings object and its mixer.
		public static Settings Boot()
		{
			Host.Reset();
			Settings.settings = null;
			SceneManager.sceneLoaded -= Loaded;
			SceneManager.sceneLoaded += Loaded;
			mixer = new AudioMixer();
			Settings settings = new GameObject("Settings").AddComponent<Settings>();
			settings.masterMixer = mixer;
			return settings;
		}

		private static void Loaded(Scene scene, LoadSceneMode mode)
		{
			if (scene.name == "MainMenu") {
				menu = BuildMenu();
			} else if (scene.name == "Game") {
				game = BuildGame();
			}
		}

		private static T Add<T>(string name, Transform parent) where T : Component
		{
			var go = new GameObject(name);
			go.transform.parent = parent;
			return go.AddComponent<T>();
		}

		// The options: two sliders whose UI events reach UiFunctionCall, and the light toggle.
		public static MenuScene BuildMenu()
		{
			var m = new MenuScene();
			UiFunctionCall ui = Add<UiFunctionCall>("UiFunctionCall", null);
			m.music = Add<Slider>("MusicSlider", null);
			m.music.gameObject.AddComponent<SetSliderMusicVol>();
			m.music.onValueChanged += ui.SetMusicLevel;
			m.sfx = Add<Slider>("SfxSlider", null);
			m.sfx.gameObject.AddComponent<SetSliderSFXVol>();
			m.sfx.onValueChanged += ui.SetSfxLevel;
			m.extraLight = Add<Toggle>("ExtraLightToggle", null);
			m.extraLight.gameObject.AddComponent<SetToggleFOV>();
			return m;
		}

		// The game as the player finds it: the submarine with its HUD and pause menu, the sonar,
		// the camera, the map pool with two map sets and the container of the active ones.
		public static GameScene BuildGame()
		{
			var g = new GameScene();
			g.submarine = new GameObject("Submarine");
			g.submarine.AddComponent<Rigidbody>();
			g.submarine.AddComponent<BoxCollider>();
			g.audio = g.submarine.AddComponent<AudioSource>();
			var placeHolder = new GameObject("SonarPlaceHolder");
			placeHolder.transform.parent = g.submarine.transform;
			placeHolder.transform.localPosition = new Vector3(0, -2, 0);

			Transform hud = new GameObject("HUD").transform;
			g.pauseMenu = new GameObject("PauseMenu");
			g.pauseMenu.SetActive(false);
			g.sub = g.submarine.AddComponent<Submarine>();
			g.sub.pauseMenu = g.pauseMenu;
			g.sub.lblHealthValue = g.health = Add<Text>("lblHealthValue", hud);
			g.sub.lblOxygenValue = g.oxygen = Add<Text>("lblOxygenValue", hud);
			g.sub.lblSonarValue = g.sonar = Add<Text>("lblSonarValue", hud);
			g.sub.lblCircleSonarValue = g.sonarCount = Add<Text>("lblCircleSonarValue", hud);
			g.sub.imgHealthCircle = g.healthCircle = Add<Image>("imgHealthCircle", hud);
			g.sub.imgOxygenCircle = g.oxygenCircle = Add<Image>("imgOxygenCircle", hud);
			g.sub.imgSonarCircle = g.sonarCircle = Add<Image>("imgSonarCircle", hud);
			g.submarine.AddComponent<SubmarineAudio>();
			g.submarine.AddComponent<MapController>();

			var sonar = new GameObject("Sonar");
			SonarController s = sonar.AddComponent<SonarController>();
			s.SubmarineObj = g.submarine;
			s.SonarPlaceHolder = placeHolder;
			s.SonarContainer = g.sonarContainer = Part("SonarContainer", sonar, Vector3.zero);
			s.SonarFilterArc = Part("SonarFilterArc", sonar, Vector3.zero);
			s.SonarFilterV = g.sonarFilterV = Part("SonarFilterV", sonar, Vector3.zero);
			s.SonarContainerTarget = Part("SonarContainerTarget", sonar, new Vector3(0, -20, 0));
			s.SonarFilterVTarget = Part("SonarFilterVTarget", sonar, new Vector3(0, -30, 0));

			g.camera = new GameObject("Main Camera");
			g.camera.transform.position = new Vector3(0, 0, -10);
			g.camera.AddComponent<CameraFollow>().objectToFollow = g.submarine;

			var pool = new GameObject("MapPool");
			for (int i = 1; i <= 2; i++) {
				GameObject set = Part("MapSet" + i, pool, Vector3.zero);
				set.tag = "mapSet";
				GameObject trigger = Part("enterTrigger", set, new Vector3(250, 0, 0));
				trigger.tag = "enterTrigger";
				trigger.AddComponent<BoxCollider>();
				set.SetActive(false);
			}
			g.activeMaps = new GameObject("ActiveMapsContainer");
			return g;
		}

		private static GameObject Part(string name, GameObject parent, Vector3 localPosition)
		{
			var go = new GameObject(name);
			go.transform.parent = parent.transform;
			go.transform.localPosition = localPosition;
			return go;
		}

		// Something the submarine can meet: "oxygenTank", "mine" or "Terrain".
		public static GameObject Spawn(string tag)
		{
			var go = new GameObject(tag);
			go.tag = tag;
			go.AddComponent<BoxCollider>();
			return go;
		}

		// The first map set in ActiveMapsContainer that still has its enterTrigger.
		public static GameObject NextTrigger()
		{
			Transform maps = game.activeMaps.transform;
			for (int i = 0; i < maps.childCount; i++) {
				Transform set = maps.GetChild(i);
				for (int j = 0; j < set.childCount; j++) {
					if (set.GetChild(j).gameObject.CompareTag("enterTrigger")) {
						return set.GetChild(j).gameObject;
					}
				}
			}
			return null;
		}
	}
}

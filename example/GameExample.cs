// Plays the game as the player would, printing what the player sees and hears at each step.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
	/// <summary>
	/// Runs one session through GameScenes and Host in a fixed order, and each step relies on the
	/// objects and state the steps before it left, so moving a step changes what later lines print.
	/// </summary>
	public static class GameExample
	{
		/// <summary>
		/// Seconds of simulated time per frame for Host.Step and Host.Run; the long waits further
		/// down pass 0.5 s instead.
		/// </summary>
		private const float FRAME = 0.1f;
		/// <summary>
		/// Count of one-shot clips Show has already printed, so each Show lists only the clips
		/// played since the previous one.
		/// </summary>
		private static int heard;

		public static void Run()
		{
			Console.WriteLine("== Boot");
			GameScenes.Boot();
			// Boot only builds the Settings object and hooks sceneLoaded, so a frame passes before
			// the active scene and the mixer are read.
			Host.Step(FRAME);
			Console.WriteLine("scene " + SceneManager.GetActiveScene().name + ", mixer musicVol " + Mixer("musicVol") + ", sfxVol " + Mixer("sfxVol"));
			Host.Step(FRAME);
			// GameScenes.menu is filled by the sceneLoaded hook, so it is read only after a second
			// frame.
			MenuScene menu = GameScenes.menu;
			Console.WriteLine("options: music slider " + menu.music.value + ", sfx slider " + menu.sfx.value + ", extra light " + menu.extraLight.isOn);
			// Moves the slider five down, or to 0 when it is at or below -75: -20 gives -25, and
			// -80 gives 0.
			float music = menu.music.value <= -75 ? 0 : menu.music.value - 5;
			menu.music.value = music;
			// NaN as the default makes a volumeMusic that was never saved print as NaN rather than
			// as a plausible number.
			Console.WriteLine("music slider moved to " + music + ": mixer musicVol " + Mixer("musicVol") + ", saved volumeMusic " + PlayerPrefs.GetFloat("volumeMusic", float.NaN));

			Console.WriteLine("== Game");
			SceneManager.LoadScene("Game");
			Host.Step(FRAME);
			// Two frames pass before GameScenes.game, which is built on the Game load, is read.
			Host.Step(FRAME);
			GameScene g = GameScenes.game;
			Show("start; looping " + g.audio.clip?.name + " (" + (g.audio.loop && g.audio.isPlaying ? "playing" : "silent") + "), maps " + Maps());
			Hold(KeyCode.UpArrow, 1);
			Hold(KeyCode.LeftArrow, 0.5f);
			Hold(KeyCode.RightArrow, 1);
			Console.WriteLine("camera " + g.camera.transform.position + ", offset from submarine " + (g.submarine.transform.position - g.camera.transform.position));

			Host.Press(KeyCode.Space);
			Host.Step(FRAME);
			Show("Space: sonar fired, filter V at " + g.sonarFilterV.transform.localPosition);
			Host.Run(2.5f, FRAME);
			Show("2.5 s later: filter V at " + g.sonarFilterV.transform.localPosition + ", container at " + g.sonarContainer.transform.localPosition);
			Host.Run(2.6f, FRAME);
			Show("pulse over: filter V back at " + g.sonarFilterV.transform.localPosition);

			Host.Trigger(g.submarine, GameScenes.NextTrigger());
			Host.Step(FRAME);
			Show("entered the enterTrigger: maps " + Maps());

			Host.Press(KeyCode.Escape);
			Host.Step(FRAME);
			// The position before the paused input; the magnitude printed below is the distance
			// moved since then.
			Vector3 at = g.submarine.transform.position;
			Host.Hold(KeyCode.UpArrow);
			Host.Press(KeyCode.Space);
			Host.Run(1, FRAME);
			Host.Release(KeyCode.UpArrow);
			Show("Escape: paused " + g.sub.gamePaused + ", timeScale " + Time.timeScale + ", pause menu shown " + (GameObject.Find("PauseMenu") != null) + ", Up and Space did nothing: moved " + (g.submarine.transform.position - at).magnitude);
			Host.Press(KeyCode.Escape);
			Host.Step(FRAME);
			Show("Escape: paused " + g.sub.gamePaused + ", timeScale " + Time.timeScale + ", pause menu shown " + (GameObject.Find("PauseMenu") != null));

			Meet("Terrain", "terrain");
			Meet("Terrain", "terrain again within 2 s");
			Host.Run(2, FRAME);
			Meet("mine", "mine");
			// Long waits step 0.5 s at a time, 190 s in all across these three runs.
			Host.Run(30, 0.5f);
			Show("30 s pass");
			Host.Run(140, 0.5f);
			Show("140 s more");
			Host.Run(20, 0.5f);
			Show("20 s more");
			Meet("oxygenTank", "oxygen tank");
			Meet("Terrain", "terrain");
			// Meets one fresh mine after another until the health text is exactly "0".
			while (g.health.text != "0") {
				Meet("mine", "mine");
			}
			Host.Run(1.2f, FRAME);
			// The last Meet's 0.1 s frame plus these 1.2 s make the 1.3 s reported; the next 0.2 s
			// brings it to 1.5 s.
			Console.WriteLine("1.3 s after: scene " + SceneManager.GetActiveScene().name);
			Host.Run(0.2f, FRAME);
			Console.WriteLine("scene " + SceneManager.GetActiveScene().name + " loaded");
		}

		/// <summary>
		/// Holds the key for that many seconds of simulated time in FRAME steps, and releases it
		/// before printing.
		/// </summary>
		private static void Hold(KeyCode key, float seconds)
		{
			Host.Hold(key);
			Host.Run(seconds, FRAME);
			Host.Release(key);
			Show(key + " held " + seconds + " s");
		}

		/// <summary>
		/// Each call spawns a new object with the tag; thing == null uses Unity's equality, so an
		/// object destroyed on contact prints as gone.
		/// </summary>
		private static void Meet(string tag, string what)
		{
			GameObject thing = GameScenes.Spawn(tag);
			Host.Collide(GameScenes.game.submarine, thing);
			Host.Step(FRAME);
			Show(what + (thing == null ? " (gone)" : string.Empty));
		}

		private static float Mixer(string name)
		{
			GameScenes.mixer.GetFloat(name, out float v);
			return v;
		}

		/// <summary>
		/// World x of each child of ActiveMapsContainer, in child order, joined with commas; the
		/// text is empty when it has none.
		/// </summary>
		private static string Maps()
		{
			Transform maps = GameScenes.game.activeMaps.transform;
			return string.Join(", ", Enumerable.Range(0, maps.childCount).Select(i => maps.GetChild(i).gameObject.name + " at x " + maps.GetChild(i).position.x));
		}

		// The HUD, the submarine and the clips played since the last line.
		private static void Show(string what)
		{
			GameScene g = GameScenes.game;
			// Skips the clips already printed, then moves the mark to the current count.
			var played = g.audio.playedOneShots.Skip(heard).Select(c => c.name).ToList();
			heard = g.audio.playedOneShots.Count;
			Console.WriteLine(what + ": health " + g.health.text + " (" + g.healthCircle.fillAmount.ToString("F2") + ")"
				+ ", oxygen " + g.oxygen.text + " (" + g.oxygenCircle.fillAmount.ToString("F2") + ")"
				+ ", sonar " + g.sonar.text + " (" + g.sonarCount.text + " + " + g.sonarCircle.fillAmount.ToString("F2") + ")"
				+ ", score " + Settings.settings.currentScore.ToString("F1")
				+ ", at " + g.submarine.transform.position + " turned " + g.submarine.transform.rotation.eulerAngles.x.ToString("F0")
				+ (played.Count > 0 ? "; hears " + string.Join(", ", played) : string.Empty));
		}
	}
}

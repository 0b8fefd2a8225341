/*
 * Drives the example game through Host: GameScenes.Boot creates the Settings object and the main
 * menu, SceneManager.LoadScene switches scenes, and Host.Step, Host.Run, Host.Hold, Host.Press,
 * Host.Collide and Host.Trigger advance time or feed input and contacts. Host.Step takes one span
 * in seconds, and Host.Run takes a span and the step to cover it with. Every game test starts from
 * Play, which runs Boot first. Results are read back from what GameScenes exposes: HUD texts and
 * fill amounts, the submarine's transform and Rigidbody, and the names of the one-shot clips the
 * game's AudioSource has played.
 */
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	// The game's scenes as the example builds them, played frame by frame.
	public class GameTests : WorkingFolder
	{
		/// <summary>
		/// Ten frames make a second, so rates per frame in the asserts are a tenth of those per
		/// second: health regenerates 0.04 a frame and 0.4 a second.
		/// </summary>
		private const float FRAME = 0.1f;

		/// <summary>
		/// Reads an exposed parameter of the game's audio mixer, ignoring whether GetFloat found
		/// it.
		/// </summary>
		private static float Mixer(string name)
		{
			GameScenes.mixer.GetFloat(name, out float v);
			return v;
		}

		// Boot, then the main menu's first frame.
		private static Settings Boot()
		{
			Settings settings = GameScenes.Boot();
			Host.Step(FRAME);
			Host.Step(FRAME);
			return settings;
		}

		private static GameScene Play()
		{
			Boot();
			SceneManager.LoadScene("Game");
			Host.Step(FRAME);
			Host.Step(FRAME);
			return GameScenes.game;
		}

		/// <summary>
		/// Clip names in the order played, duplicates kept, so tests can assert an exact sequence.
		/// </summary>
		private static string[] Heard(GameScene g) { return g.audio.playedOneShots.Select(c => c.name).ToArray(); }

		private static void Meet(GameScene g, string tag)
		{
			// Spawns a fresh object with the tag and reports one contact with the submarine; the
			// frame after it lets the game react, so every Meet also includes one frame of
			// regeneration and oxygen drain.
			Host.Collide(g.submarine, GameScenes.Spawn(tag));
			Host.Step(FRAME);
		}

		// The change of health over one contact and its frame.
		private static float Hit(GameScene g, string tag)
		{
			// Measured around Meet, so the result includes that frame's regeneration: a Terrain
			// hit of 10 reads as -9.96, and a contact that does no damage reads as +0.04.
			float before = Health(g);
			Meet(g, tag);
			return Health(g) - before;
		}

		/// <summary>
		/// Health is read from the HUD circle: a fill of 0.7448 reads as 74.48.
		/// </summary>
		private static float Health(GameScene g) { return g.healthCircle.fillAmount * 100; }

		[Fact]
		public void BootKeepsOneSettingsAppliesTheSavedVolumesAndLoadsTheMenu()
		{
			PlayerPrefs.SetFloat("volumeMusic", -20);
			PlayerPrefs.SetFloat("volumeSfx", -7);
			Settings settings = Boot();
			Assert.Same(settings, Settings.settings);
			Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
			Assert.Equal(-20, Mixer("musicVol"));
			Assert.Equal(-7, Mixer("sfxVol"));
			// Loading another scene must leave Settings alive, both the component and the
			// GameObject named Settings.
			SceneManager.LoadScene("Game");
			Host.Step(FRAME);
			Assert.NotNull(settings);
			Assert.NotNull(GameObject.Find("Settings"));
		}

		[Fact]
		public void ASecondSettingsDestroysItself()
		{
			Settings first = Boot();
			MenuScene menu = GameScenes.menu;
			// A second Settings must remove itself within one frame; Unity's == reports the
			// destroyed component as null, and the first instance and the menu stay as they were.
			Settings second = new GameObject("Settings").AddComponent<Settings>();
			Host.Step(FRAME);
			Assert.True(second == null);
			Assert.Same(first, Settings.settings);
			Assert.Same(menu, GameScenes.menu);
		}

		[Fact]
		public void OptionsShowTheSavedValues()
		{
			PlayerPrefs.SetFloat("volumeMusic", -30);
			PlayerPrefs.SetFloat("volumeSfx", -4);
			GameScenes.Boot();
			Host.Step(FRAME);
			Settings.settings.extraLight = true;
			Host.Step(FRAME);
			Assert.Equal(-30, GameScenes.menu.music.value);
			Assert.Equal(-4, GameScenes.menu.sfx.value);
			Assert.True(GameScenes.menu.extraLight.isOn);
		}

		[Fact]
		public void AVolumeChangeIsAppliedSavedAndReadBackAtTheNextStart()
		{
			Boot();
			// Moving the sliders alone applies the values to the mixer at once; the second Boot
			// shows they were saved and read back.
			GameScenes.menu.music.value = -12;
			GameScenes.menu.sfx.value = -3;
			Assert.Equal(-12, Mixer("musicVol"));
			Assert.Equal(-3, Mixer("sfxVol"));
			Boot();
			Assert.Equal(-12, Mixer("musicVol"));
			Assert.Equal(-3, GameScenes.menu.sfx.value);
		}

		[Fact]
		public void SteeringTurnsAndThrustsUnlessPaused()
		{
			GameScene g = Play();
			// Held for one second, the left arrow turns the submarine 10 degrees, so its pitch
			// reads 350.
			Host.Hold(KeyCode.LeftArrow);
			Host.Run(1, FRAME);
			Host.Release(KeyCode.LeftArrow);
			Assert.Equal(350, g.submarine.transform.rotation.eulerAngles.x, 2);
			// One frame of thrust gives speed 20 along the submarine's down axis; the next half
			// second covers 10 units, so that speed is kept undiminished.
			Host.Hold(KeyCode.UpArrow);
			Host.Step(FRAME);
			Host.Release(KeyCode.UpArrow);
			Vector3 v = g.submarine.GetComponent<Rigidbody>().velocity;
			Assert.Equal(20, v.magnitude, 3);
			Assert.True(Vector3.Angle(v, -g.submarine.transform.up) < 0.01f);
			Vector3 at = g.submarine.transform.position;
			Host.Step(0.5f);
			Assert.Equal(10, (g.submarine.transform.position - at).magnitude, 3);

			g.sub.pausePlay();
			Host.Hold(KeyCode.RightArrow);
			Host.Run(1, FRAME);
			Assert.Equal(350, g.submarine.transform.rotation.eulerAngles.x, 2);
		}

		[Fact]
		public void OverTimeOxygenFallsHealthAndSonarRegenerateAndScoreGrows()
		{
			GameScene g = Play();
			float score = Settings.settings.currentScore;
			// The mine first takes 30 health so regeneration has room to show. From Meet's frame
			// to the end of the second Run, 11.2 seconds pass, and the asserted score gain is the
			// same 11.2.
			Meet(g, "mine");
			Host.Press(KeyCode.Space);
			Host.Step(FRAME);
			Host.Run(5, FRAME);
			Assert.Equal("2.50", g.sonar.text);
			// One pulse takes the charge from 3 to 2, and it then refills about 0.1 a second; it
			// reads 3.00 rather than 3.10 six seconds on, so 3 is its cap.
			Host.Run(6, FRAME);
			Assert.Equal("3.00", g.sonar.text);
			Assert.Equal(11.2f, Settings.settings.currentScore - score, 2);
			// Oxygen falling 0.6 a second over these 11.2 seconds and the one game frame of Play
			// leaves 0.932.
			Assert.Equal(0.932f, g.oxygenCircle.fillAmount, 3);
			Assert.Equal(74.48f, Health(g), 1);
			// 160 seconds empty the oxygen; with none left, the next ten seconds cost 26 health.
			Host.Run(160, 1);
			Assert.Equal("0", g.oxygen.text);
			float before = Health(g);
			Host.Run(10, 1);
			Assert.Equal(before - 26, Health(g), 1);
		}

		[Fact]
		public void ATankAddsOxygenUpTo100AndGoes()
		{
			GameScene g = Play();
			// The tank arrives in the second game frame, with oxygen just under 100: the level is
			// held at 100, that frame's drain of 0.06 leaves 0.9994, and the tank object is
			// destroyed.
			GameObject tank = GameScenes.Spawn("oxygenTank");
			Host.Collide(g.submarine, tank);
			Host.Step(FRAME);
			Assert.Equal(0.9994f, g.oxygenCircle.fillAmount, 4);
			Assert.True(tank == null);
			// Fifty seconds drain about 30 more; a second tank brings the level back to about 90,
			// and each tank plays Steam once.
			Host.Run(50, 1);
			Meet(g, "oxygenTank");
			Assert.Equal(0.9f, g.oxygenCircle.fillAmount, 2);
			Assert.Equal(2, Heard(g).Count(c => c == "Steam"));
		}

		[Fact]
		public void TerrainHurtsOnceEveryTwoSecondsAndAMineGoes()
		{
			GameScene g = Play();
			// The second contact comes 1.9 seconds after the first damaging one and does nothing
			// beyond the frame's regeneration; the third, 2.2 seconds after the first, hurts
			// again.
			Assert.Equal(-9.96f, Hit(g, "Terrain"), 3);
			Host.Run(1.8f, FRAME);
			Assert.Equal(0.04f, Hit(g, "Terrain"), 3);
			Host.Run(0.2f, FRAME);
			Assert.Equal(-9.96f, Hit(g, "Terrain"), 3);
			GameObject mine = GameScenes.Spawn("mine");
			float before = Health(g);
			// With 4 passed to Collide, the mine takes 30 rather than 10 and is destroyed.
			Host.Collide(g.submarine, mine, 4);
			Host.Step(FRAME);
			Assert.True(mine == null);
			Assert.Equal(-29.96f, Health(g) - before, 3);
			// The contact that did no damage played no sound, so only two terrain sounds come
			// before the mine's.
			Assert.Equal(new[] { "carpma_metal_2", "carpma_metal_2", "Mine" }, Heard(g));
		}

		[Fact]
		public void UnderThirtyHealthHeavyHitsCrackTheHull()
		{
			GameScene g = Play();
			// From full health the mines leave 70, 40 and then 10; only the third, which leaves
			// health under 30, adds Metal_Cracking before its Mine sound.
			for (int i = 0; i < 3; i++) {
				Meet(g, "mine");
			}
			Assert.Equal(new[] { "Mine", "Mine", "Metal_Cracking", "Mine" }, Heard(g));
		}

		[Fact]
		public void DrowningSoundsAtMostEveryFourSeconds()
		{
			GameScene g = Play();
			// 195 seconds empty the oxygen and bring health under 30. Sounds are then checked
			// every half second, so each gap is known only to within that step, hence the range of
			// 4 to 4.6.
			Host.Run(195, 0.5f);
			Assert.True(Health(g) < 30);
			var calls = new System.Collections.Generic.List<float>();
			int before = Heard(g).Count(c => c == "Drowning_sound_effect");
			for (int i = 0; i < 18; i++) {
				Host.Step(0.5f);
				if (Heard(g).Count(c => c == "Drowning_sound_effect") - before > calls.Count) {
					calls.Add(Time.time);
				}
			}
			Assert.True(calls.Count >= 2);
			Assert.All(calls.Zip(calls.Skip(1), (a, b) => b - a), gap => Assert.InRange(gap, 4, 4.6f));
		}

		[Fact]
		public void DeathStopsThrustAndLoadsGameOverAfterTheDefeatSound()
		{
			GameScene g = Play();
			// The fourth mine kills, and the fifth clip heard is Defeat; after that, held thrust
			// leaves velocity at zero, and GameOver is loaded only between 1.2 and 1.4 seconds
			// later.
			for (int i = 0; i < 4; i++) {
				Meet(g, "mine");
			}
			Assert.Equal("Defeat", Heard(g)[4]);
			Host.Hold(KeyCode.UpArrow);
			Host.Run(1.2f, FRAME);
			Assert.Equal(0, g.submarine.GetComponent<Rigidbody>().velocity.magnitude);
			Assert.Equal("Game", SceneManager.GetActiveScene().name);
			Host.Run(0.2f, FRAME);
			Assert.Equal("GameOver", SceneManager.GetActiveScene().name);
		}

		[Fact]
		public void EscapeTogglesThePause()
		{
			GameScene g = Play();
			// Escape acts on the frame after the press; with timeScale at 0, ten seconds of steps
			// leave the oxygen text unchanged.
			Host.Press(KeyCode.Escape);
			Host.Step(FRAME);
			Assert.Equal(0, Time.timeScale);
			Assert.NotNull(GameObject.Find("PauseMenu"));
			string oxygen = g.oxygen.text;
			Host.Run(10, 1);
			Assert.Equal(oxygen, g.oxygen.text);
			Host.Press(KeyCode.Escape);
			Host.Step(FRAME);
			Assert.Equal(1, Time.timeScale);
			Assert.Null(GameObject.Find("PauseMenu"));
		}

		[Fact]
		public void TheHudShowsHealthOxygenAndTheSonarCharge()
		{
			GameScene g = Play();
			// 4.1 seconds after one pulse: count 2 and fill 0.4 split the charge 2.40, and oxygen
			// at 97.48 shows as 97.
			Host.Press(KeyCode.Space);
			Host.Step(FRAME);
			Host.Run(4, FRAME);
			Assert.Equal("100", g.health.text);
			Assert.Equal("97", g.oxygen.text);
			Assert.Equal("2.40", g.sonar.text);
			Assert.Equal("2", g.sonarCount.text);
			Assert.Equal(0.4f, g.sonarCircle.fillAmount, 3);
			Assert.Equal(0.9748f, g.oxygenCircle.fillAmount, 4);
		}

		[Fact]
		public void TheSonarPulseSlidesToItsTargetsAndSnapsBack()
		{
			GameScene g = Play();
			Host.Press(KeyCode.Space);
			Host.Step(FRAME);
			Host.Run(2.4f, FRAME);
			Assert.Equal(-15, g.sonarFilterV.transform.localPosition.y, 1);
			Assert.Equal(-10, g.sonarContainer.transform.localPosition.y, 1);
			// This press comes while the first pulse is still out: only one Sonar_Wave is heard,
			// and 2.7 seconds later the filter is back at zero.
			Host.Press(KeyCode.Space);
			Host.Run(2.7f, FRAME);
			Assert.Equal(Vector3.zero, g.sonarFilterV.transform.localPosition);
			Assert.Equal(new[] { "Sonar_Wave" }, Heard(g));
			Host.Hold(KeyCode.UpArrow);
			Host.Run(1, FRAME);
			Assert.Equal(GameObject.Find("SonarPlaceHolder").transform.position, GameObject.Find("Sonar").transform.position);
		}

		[Fact]
		public void NoSonarWhilePausedOrUnderOneCharge()
		{
			GameScene g = Play();
			// Space while paused is ignored; after unpausing, a charge of 0.9 is under the 1 a
			// pulse needs, so nothing plays and the frame adds 0.01.
			g.sub.pausePlay();
			Host.Press(KeyCode.Space);
			Host.Step(FRAME);
			g.sub.pausePlay();
			g.sub.SonarCharge = 0.9f;
			Host.Press(KeyCode.Space);
			Host.Step(FRAME);
			Assert.Empty(Heard(g));
			Assert.Equal("0.91", g.sonar.text);
		}

		[Fact]
		public void EnteringATriggerSpawnsAnotherMapSet500Further()
		{
			GameScene g = Play();
			Transform maps = g.activeMaps.transform;
			Assert.Equal(1, maps.childCount);
			// Each trigger is destroyed on entry and appends a map set 500 further along x, never
			// named like the set before it.
			for (int i = 1; i <= 4; i++) {
				GameObject trigger = GameScenes.NextTrigger();
				Host.Trigger(g.submarine, trigger);
				Host.Step(FRAME);
				Assert.True(trigger == null);
				Assert.Equal(i + 1, maps.childCount);
				Assert.Equal(500 * i, maps.GetChild(i).position.x);
				Assert.NotEqual(maps.GetChild(i - 1).gameObject.name, maps.GetChild(i).gameObject.name);
			}
		}

		[Fact]
		public void TheCameraKeepsItsStartingOffset()
		{
			GameScene g = Play();
			Host.Hold(KeyCode.UpArrow);
			Host.Run(2, FRAME);
			Assert.Equal(new Vector3(0, 0, -10), g.camera.transform.position - g.submarine.transform.position);
		}

		[Fact]
		public void AmbientSoundLoopsAndWhalesCallAtTheirTimes()
		{
			GameScene g = Play();
			// Whale times include Play's frame and the 0.1 stepping, which the extra 0.2 in each
			// upper bound allows for.
			Assert.Equal("underwater_sound", g.audio.clip.name);
			Assert.True(g.audio.loop && g.audio.isPlaying);
			var calls = new System.Collections.Generic.List<float>();
			while (calls.Count < 2) {
				Host.Step(FRAME);
				if (Heard(g).Count(c => c == "Whale_sound") > calls.Count) {
					calls.Add(Time.time);
				}
			}
			Assert.InRange(calls[0], 15, 30.2f);
			Assert.InRange(calls[1] - calls[0], 30, 60.2f);
			// Called directly, the cracking method adds Metal_Cracking as the newest one-shot.
			g.submarine.GetComponent<SubmarineAudio>().playMetalCracking();
			Assert.Equal("Metal_Cracking", Heard(g).Last());
		}
	}
}

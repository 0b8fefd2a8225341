/*
 * Drives the preset commands of the DFTubeCreator window as a user would. EditorHost.Set and
 * EditorHost.Click queue input on the named controls, EditorHost.Draw repaints a window and
 * returns its text, and each dialog opened becomes EditorWindow.focusedWindow. EditorHost.Answer
 * and EditorHost.Pick supply the replies for confirmations and file pickers. Each test opens the
 * window through TubeCreatorTests.Open and checks the preset list, the chosen preset on the
 * window's first line, and the presets file on disk.
 */
using System.IO;
using System.Linq;
using LorvoNor.TubeCreator;
using UnityEditor;
using UnityEngine;
using Xunit;
using static Tests.TubeCreatorTests;

namespace Tests
{
	// The preset commands of the TubeCreator window, through the dialogs its buttons open.
	public class PresetTests : WorkingFolder
	{
		/// <summary>
		/// Names in list order, so asserts check both content and position.
		/// </summary>
		private static string[] Names(DFTubeCreator window) { return window.appPreset.tubeDataList.Select(d => d.name).ToArray(); }

		// Opens the preset dialog with "+" (or "Rename..." in the Preset popup).
		private static DFTubePresetWindow Dialog(DFTubeCreator window, bool rename)
		{
			if (rename) {
				EditorHost.Set("Preset", "Rename...");
			} else {
				EditorHost.Click("+");
			}
			// The click or popup choice acts only when the window is drawn, so the dialog is
			// focused only after this Draw.
			EditorHost.Draw(window);
			return (DFTubePresetWindow)EditorWindow.focusedWindow;
		}

		private static string Submit(EditorWindow dialog, string name, string button)
		{
			EditorHost.Set("Preset Name", name);
			EditorHost.Click(button);
			// The first Draw handles the click; the second returns what the dialog then shows,
			// such as the message for a name in use.
			EditorHost.Draw(dialog);
			return EditorHost.Draw(dialog);
		}

		[Fact]
		public void SaveAddsTheShapeUnderTheTrimmedNameAndSelectsIt()
		{
			DFTubeCreator window = Open();
			EditorHost.Draw(window);
			// Height#2 is the second control labelled Height; its new value must reach the saved
			// preset.
			EditorHost.Set("Height#2", 5f);
			EditorHost.Draw(window);
			DFTubePresetWindow dialog = Dialog(window, false);
			Assert.Contains("Preset Name: \"Tube\"", EditorHost.Draw(dialog));
			Submit(dialog, "  Tall Tube  ", "Save");
			Assert.Same(window, EditorWindow.focusedWindow);
			Assert.StartsWith("Preset: Tall Tube\n", EditorHost.Draw(window));
			// The 16 built-in presets fill indices 0 to 15, so the new one lands at 16.
			Assert.Equal(5f, window.appPreset.tubeDataList[16].height);
			Assert.Contains("\"name\": \"Tall Tube\"", File.ReadAllText(PRESETS));
		}

		[Fact]
		public void ABlankNameIsIgnoredAndALongOneCut()
		{
			DFTubeCreator window = Open();
			EditorHost.Draw(window);
			DFTubePresetWindow dialog = Dialog(window, false);
			// A blank name leaves 16 presets and keeps the dialog focused; a 300-character name is
			// kept as its first 256.
			Submit(dialog, "   ", "Save");
			Assert.Equal(16, window.appPreset.tubeDataList.Count);
			Assert.Same(dialog, EditorWindow.focusedWindow);
			Submit(dialog, new string('a', 300), "Save");
			Assert.Equal(new string('a', 256), Names(window).Last());
		}

		[Fact]
		public void ANameInUseAsksAndOKOverwritesThatPresetUnderItsName()
		{
			DFTubeCreator window = Open();
			EditorHost.Draw(window);
			DFTubePresetWindow dialog = Dialog(window, false);
			// Saving over Cone asks first; OK puts the current shape at Cone's own index, 4, so
			// its thickness becomes 0.2, and the list still holds one Tube and one Cone.
			Assert.Contains("'Cone' already exits.", Submit(dialog, "Cone", "Save"));
			EditorHost.Click("OK");
			EditorHost.Draw(dialog);
			Assert.Equal(new[] { "Tube", "Cone" }, Names(window).Where(n => n == "Tube" || n == "Cone"));
			Assert.Equal(0.2f, window.appPreset.tubeDataList[4].thickness);
			Assert.Contains("\"name\": \"Cone\"", File.ReadAllText(PRESETS));
		}

		[Fact]
		public void CancelGoesBackToTheNameAndANewNameIsThenSaved()
		{
			DFTubeCreator window = Open();
			EditorHost.Draw(window);
			DFTubePresetWindow dialog = Dialog(window, false);
			Submit(dialog, "Cone", "Save");
			// Cancel returns to the name field with the refused name still in it, and Cone at
			// index 4 keeps thickness 1.0.
			EditorHost.Click("Cancel");
			EditorHost.Draw(dialog);
			Assert.Contains("Preset Name: \"Cone\"", EditorHost.Draw(dialog));
			Submit(dialog, "Fresh", "Save");
			Assert.Equal("Fresh", Names(window).Last());
			Assert.Equal(1.0f, window.appPreset.tubeDataList[4].thickness);
		}

		[Fact]
		public void RenameRenamesAndRefusesANameInUse()
		{
			DFTubeCreator window = Open();
			EditorHost.Draw(window);
			DFTubePresetWindow dialog = Dialog(window, true);
			Assert.Contains("[Rename]", EditorHost.Draw(dialog));
			// Rename acts on the chosen preset, Tube at index 0; a rename to a name in use is
			// dropped after OK, and focus returns to the main window.
			Submit(dialog, "Pipe", "Rename");
			Assert.Equal("Pipe", Names(window)[0]);
			Assert.Contains("\"name\": \"Pipe\"", File.ReadAllText(PRESETS));
			dialog = Dialog(window, true);
			Assert.Contains("'Cone' already exits.", Submit(dialog, "Cone", "Rename"));
			EditorHost.Click("OK");
			EditorHost.Draw(dialog);
			Assert.Same(window, EditorWindow.focusedWindow);
			Assert.Equal(new[] { "Pipe", "Cone" }, Names(window).Where(n => n == "Pipe" || n == "Cone"));
		}

		[Fact]
		public void DeleteAsksThenRemovesTheChosenPreset()
		{
			DFTubeCreator window = Open();
			EditorHost.Draw(window);
			// The first confirmation is answered Cancel, so nothing is removed; after the second,
			// Tube is gone and Half Tube, next in the list, is chosen.
			EditorHost.Answer(false);
			EditorHost.Click("-");
			EditorHost.Draw(window);
			Assert.Equal(16, window.appPreset.tubeDataList.Count);
			EditorHost.Click("-");
			EditorHost.Draw(window);
			Assert.Equal("TubeCreator: Are you sure you want to delete 'Tube' ? [OK/Cancel]", EditorHost.dialogs.Last());
			Assert.DoesNotContain("Tube", Names(window));
			Assert.StartsWith("Preset: Half Tube\n", EditorHost.Draw(window));
			Assert.DoesNotContain("\"name\": \"Tube\"", File.ReadAllText(PRESETS));
		}

		private static EditorWindow Sort(DFTubeCreator window)
		{
			EditorHost.Set("Preset", "Sort...");
			EditorHost.Draw(window);
			return EditorWindow.focusedWindow;
		}

		[Fact]
		public void SortOKKeepsTheChosenPresetChosen()
		{
			DFTubeCreator window = Open();
			Choose(window, "Cone");
			EditorWindow sort = Sort(window);
			string list = EditorHost.Draw(sort);
			Assert.StartsWith(PRESETS + "\n  Tube\n  Half Tube\n", list);
			// Drag(0, 15) moves the first row, Tube, to the last; Cone then shifts from index 4 to
			// 3 and stays chosen.
			EditorHost.Drag(0, 15);
			EditorHost.Click("OK");
			EditorHost.Draw(sort);
			Assert.Equal("Tube", Names(window)[15]);
			Assert.StartsWith("Preset: Cone\n", EditorHost.Draw(window));
			Assert.Equal(3, window.appStatus.preset);
		}

		[Fact]
		public void SortCancelOrALostFocusChangesNothing()
		{
			DFTubeCreator window = Open();
			EditorHost.Draw(window);
			string[] names = Names(window);
			EditorWindow sort = Sort(window);
			EditorHost.Drag(0, 15);
			EditorHost.Click("Cancel");
			EditorHost.Draw(sort);
			Assert.Same(window, EditorWindow.focusedWindow);
			sort = Sort(window);
			// This time the dialog is left by focusing the main window rather than by a button,
			// which must also drop the drag.
			EditorHost.Drag(0, 15);
			EditorHost.Draw(sort);
			window.Focus();
			Assert.Equal(names, Names(window));
		}

		[Fact]
		public void CreateNewFileWritesAnEmptyPresetFileAndUsesIt()
		{
			DFTubeCreator window = Open();
			EditorHost.Draw(window);
			// Picking the config file's own path is refused with a message and the presets stay; a
			// new path gets an empty list written and becomes the preset path.
			EditorHost.Pick(Path.Combine(folder, CONFIG));
			Choose(window, "Create New File...");
			Assert.Equal("TubeCreator: This is a configuration file:\n'" + CONFIG + "' [OK]", EditorHost.dialogs.Last());
			Assert.Equal(16, window.appPreset.tubeDataList.Count);
			EditorHost.Pick(Path.Combine(folder, "Assets/TubeCreator/Data/Empty.json"));
			Choose(window, "Create New File...");
			Assert.Empty(window.appPreset.tubeDataList);
			Assert.Equal("Assets/TubeCreator/Data/Empty.json", window.appConfig.presetPath);
			Assert.Contains("\"tubeDataList\": []", File.ReadAllText("Assets/TubeCreator/Data/Empty.json"));
		}

		[Fact]
		public void OpenFileLoadsAPresetFileOfACompatibleVersion()
		{
			Directory.CreateDirectory("Assets");
			var other = new DFTubePreset();
			other.tubeDataList.Add(new DFTubeData { name = "Only", height = 7 });
			other.Save("Assets/Other.json");
			// The copy's version "1.1" is rewritten as "0.9"; that file is refused with a warning
			// and the 16 presets stay, while the 1.1 file loads and its only preset is chosen.
			File.WriteAllText("Assets/Old.json", File.ReadAllText("Assets/Other.json").Replace("\"1.1\"", "\"0.9\""));
			DFTubeCreator window = Open();
			EditorHost.Draw(window);
			EditorHost.Pick(Path.Combine(folder, "Assets/Old.json"));
			Choose(window, "Open File...");
			Assert.Contains("may be incompatible version", EditorHost.dialogs.Last());
			Assert.Equal(16, window.appPreset.tubeDataList.Count);
			EditorHost.Pick(Path.Combine(folder, "Assets/Other.json"));
			Choose(window, "Open File...");
			Assert.StartsWith("Preset: Only\n", EditorHost.Draw(window));
			Assert.Equal("Assets/Other.json", window.appConfig.presetPath);
			Assert.Equal(7, window.appData.height);
		}

		[Fact]
		public void UndoRestoresTheEditAndRebuildsThePreview()
		{
			DFTubeCreator window = Open();
			EditorHost.Draw(window);
			Vector3[] vertices = Preview().vertices;
			EditorHost.Set("Height#2", 3f);
			EditorHost.Draw(window);
			Assert.Equal(3f, window.appData.height);
			// Undo puts the height back to 2, and the rebuilt preview has the vertices it had
			// before the edit.
			Undo.PerformUndo();
			Assert.Contains("  Height: 2\n", EditorHost.Draw(window));
			Assert.Equal(vertices, Preview().vertices);
		}

		[Fact]
		public void PlayModeRemovesThePreviewAndDisablesTheWindowUntilItEnds()
		{
			DFTubeCreator window = Open();
			EditorHost.Draw(window);
			// In play mode the preview is gone, controls show as disabled and the queued Height#2
			// value is reported as not taken; leaving play mode brings the preview back on the
			// next draw.
			EditorApplication.isPlayingOrWillChangePlaymode = EditorApplication.isPlaying = true;
			EditorHost.Set("Height#2", 3f);
			string text = EditorHost.Draw(window);
			Assert.Null(GameObject.Find("Tube"));
			Assert.Contains("  Height: 2 (disabled)\n", text);
			Assert.Contains("(not taken: Height#2)", text);
			EditorApplication.isPlayingOrWillChangePlaymode = EditorApplication.isPlaying = false;
			EditorHost.Draw(window);
			Assert.NotNull(GameObject.Find("Tube"));
		}
	}
}

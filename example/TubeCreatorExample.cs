// Opens the TubeCreator window from its menu item and acts as the user, printing what the window
// shows and the files it writes.
using System;
using System.IO;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace Example
{
	public static class TubeCreatorExample
	{
		public const string MENU_ITEM = "GameObject/Create Other/TubeCreator";

		public static void Run()
		{
			EditorApplication.ExecuteMenuItem(MENU_ITEM);
			EditorWindow window = EditorWindow.focusedWindow;
			Console.WriteLine("== " + window.titleContent.text + " opened");
			Console.Write(EditorHost.Draw(window));
			foreach (string preset in new[] { "Cone", "Donut" }) {
				EditorHost.Set("Preset", preset);
				Console.WriteLine("== Preset " + preset + ": " + LastLine(EditorHost.Draw(window)));
			}
			// The second "Height" is the shape's, the first "Angle" the shape's angle.
			EditorHost.Set("Height#2", 6f);
			Console.WriteLine("== Height 6: " + LastLine(EditorHost.Draw(window)));
			EditorHost.Set("Angle", 270f);
			Console.WriteLine("== Angle 270: " + LastLine(EditorHost.Draw(window)));
			for (int i = 0; i < 2; i++) {
				EditorHost.Click("Create");
				EditorHost.Draw(window);
				string path = "Assets/Prefabs/" + Selection.activeObject.name + ".prefab";
				Console.WriteLine("== Create: " + path + " selected in the scene as " + Selection.activeObject.name);
				Print(path, 6);
			}
			window.Close();
			Console.WriteLine("== Closed");
			Print("Assets/TubeCreator/Config.json", 20);
			Print("Assets/TubeCreator/Data/Default.json", 12);
			foreach (string dialog in EditorHost.dialogs) {
				Console.WriteLine("dialog: " + dialog);
			}
		}

		private static string LastLine(string text)
		{
			return text.TrimEnd('\n').Split('\n').Last();
		}

		// The file's first lines, each cut at 160 characters.
		private static void Print(string path, int lines)
		{
			string[] all = File.ReadAllLines(path);
			Console.WriteLine("-- " + path + " (" + all.Length + " lines)");
			foreach (string line in all.Take(lines)) {
				Console.WriteLine(line.Length > 160 ? line.Substring(0, 160) + " ..." : line);
			}
		}
	}
}

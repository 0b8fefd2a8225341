// Stands in for Unity's editor (UnityEditor): windows, menu items, dialogs, assets, prefabs, undo
// and play mode. The host (EditorHost below) plays the editor's and the user's part: it repaints
// windows, queues what the user does and answers dialogs and file panels.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
	public static class EditorHost
	{
		internal const string DRAG = "(drag)";
		internal static readonly List<EditorWindow> windows = new List<EditorWindow>();
		internal static EditorWindow focused;
		private static readonly Queue<bool> answers = new Queue<bool>();
		private static readonly Queue<string> paths = new Queue<string>();
		// What the dialogs and file panels showed, in order.
		public static readonly List<string> dialogs = new List<string>();

		// Closes nothing: forgets the windows, the queues, the assets, the undo records and the
		// scene, as a fresh start of the editor does.
		public static void Reset()
		{
			Host.Reset();
			windows.Clear();
			focused = null;
			answers.Clear();
			paths.Clear();
			dialogs.Clear();
			AssetDatabase.assets.Clear();
			Undo.records.Clear();
			Undo.undoRedoPerformed = null;
			Selection.activeObject = null;
			EditorApplication.isPlaying = false;
			EditorApplication.isPlayingOrWillChangePlaymode = false;
		}

		// Repaints the window: one pass of its OnGUI, returned as text.
		public static string Draw(EditorWindow window)
		{
			IMGUI.Begin();
			Component.Send(window, "OnGUI");
			return IMGUI.End();
		}

		// For the next pass: a click on the button, a value for the control ("label#2" for the
		// second control of that label), or a popup choice by its text.
		public static void Click(string label) { IMGUI.Queue(label, true); }
		public static void Set(string label, object value) { IMGUI.Queue(label, value); }
		public static void Drag(int from, int to) { IMGUI.Queue(DRAG, (from, to)); }

		// The answer to the next dialog (OK when none is queued) and the path the next file panel
		// returns ("", cancelled, when none is queued).
		public static void Answer(bool ok) { answers.Enqueue(ok); }
		public static void Pick(string path) { paths.Enqueue(path); }

		internal static bool NextAnswer() { return answers.Count > 0 ? answers.Dequeue() : true; }
		internal static string NextPath() { return paths.Count > 0 ? paths.Dequeue() : string.Empty; }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class MenuItem : Attribute
	{
		public readonly string menuItem;

		public MenuItem(string itemName)
		{
			menuItem = itemName;
		}
	}

	public class EditorWindow : ScriptableObject
	{
		public GUIContent titleContent { get; set; } = new GUIContent();
		public Vector2 minSize { get; set; }
		public Vector2 maxSize { get; set; }

		public static EditorWindow focusedWindow { get { return EditorHost.focused; } }

		// The open window of that type, or a new one; it takes the focus.
		public static T GetWindow<T>(string title) where T : EditorWindow
		{
			T window = EditorHost.windows.OfType<T>().FirstOrDefault();
			if (window == null) {
				window = CreateInstance<T>();
				EditorHost.windows.Add(window);
			}
			window.titleContent = new GUIContent(title);
			window.Focus();
			return window;
		}

		public void ShowUtility()
		{
			if (!EditorHost.windows.Contains(this)) {
				EditorHost.windows.Add(this);
			}
			Focus();
		}

		// The window that had the focus gets OnLostFocus.
		public void Focus()
		{
			EditorWindow old = EditorHost.focused;
			if (old == this) {
				return;
			}
			EditorHost.focused = this;
			if (old != null && EditorHost.windows.Contains(old)) {
				Component.Send(old, "OnLostFocus");
			}
		}

		public void Close()
		{
			if (!EditorHost.windows.Remove(this)) {
				return;
			}
			if (EditorHost.focused == this) {
				EditorHost.focused = EditorHost.windows.LastOrDefault();
			}
			Component.Send(this, "OnDisable");
			destroyed = true;
		}
	}

	// There is no scene view here.
	public class SceneView : EditorWindow
	{
		public static SceneView lastActiveSceneView { get { return null; } }

		public Camera camera { get { throw new NotSupportedException("no scene view here"); } }
		public bool FrameSelected() { throw new NotSupportedException("no scene view here"); }
	}

	public static class EditorApplication
	{
		// Set by the host.
		public static bool isPlaying { get; set; }
		public static bool isPlayingOrWillChangePlaymode { get; set; }

		// Finds the static method marked with that [MenuItem] in the script assemblies beside the
		// build (those that use Unity's stand-in), and calls it.
		public static bool ExecuteMenuItem(string menuItemPath)
		{
			string stub = typeof(EditorApplication).Assembly.GetName().Name;
			MethodInfo item = Directory.GetFiles(AppContext.BaseDirectory, "*.dll")
				.Where(f => References(f, stub))
				.Select(f => Assembly.Load(AssemblyName.GetAssemblyName(f)))
				.SelectMany(a => a.GetTypes())
				.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				.FirstOrDefault(m => m.GetCustomAttribute<MenuItem>()?.menuItem == menuItemPath);
			item?.Invoke(null, null);
			return item != null;
		}

		private static bool References(string file, string assemblyName)
		{
			using (var pe = new PEReader(File.OpenRead(file))) {
				if (!pe.HasMetadata) {
					return false;
				}
				MetadataReader md = pe.GetMetadataReader();
				return md.AssemblyReferences.Any(h => md.GetString(md.GetAssemblyReference(h).Name) == assemblyName);
			}
		}
	}

	public static class Selection
	{
		public static Object activeObject { get; set; }
	}

	public static class Undo
	{
		public delegate void UndoRedoCallback();

		public static UndoRedoCallback undoRedoPerformed;
		internal static readonly Stack<KeyValuePair<Object, string>> records = new Stack<KeyValuePair<Object, string>>();

		// Keeps the object's serialized state.
		public static void RecordObject(Object objectToUndo, string name)
		{
			records.Push(new KeyValuePair<Object, string>(objectToUndo, JsonUtility.ToJson(objectToUndo, false)));
		}

		// Restores the last record, then tells undoRedoPerformed.
		public static void PerformUndo()
		{
			if (records.Count > 0) {
				KeyValuePair<Object, string> r = records.Pop();
				JsonUtility.FromJsonOverwrite(r.Value, r.Key);
				undoRedoPerformed?.Invoke();
			}
		}
	}

	public static class EditorUtility
	{
		// Shows nothing: records the text and returns the answer the host queued.
		public static bool DisplayDialog(string title, string message, string ok, string cancel = "")
		{
			EditorHost.dialogs.Add(title + ": " + message + " [" + ok + (cancel.Length > 0 ? "/" + cancel : string.Empty) + "]");
			return EditorHost.NextAnswer();
		}

		public static string SaveFilePanel(string title, string directory, string defaultName, string extension)
		{
			EditorHost.dialogs.Add(title + " (" + directory + ", *." + extension + ")");
			return EditorHost.NextPath();
		}

		public static string OpenFilePanel(string title, string directory, string extension)
		{
			EditorHost.dialogs.Add(title + " (" + directory + ", *." + extension + ")");
			return EditorHost.NextPath();
		}
	}

	public static class AssetDatabase
	{
		// The objects of each asset file, the main one first.
		internal static readonly Dictionary<string, List<Object>> assets = new Dictionary<string, List<Object>>();

		public static string CreateFolder(string parentFolder, string newFolderName)
		{
			Directory.CreateDirectory(Path.Combine(parentFolder, newFolderName));
			return Guid.NewGuid().ToString("N");
		}

		// Files are read from disk as they are: there is nothing to import.
		public static void Refresh()
		{
		}

		public static string GetAssetPath(Object assetObject)
		{
			return assets.FirstOrDefault(a => a.Value.Contains(assetObject)).Key ?? string.Empty;
		}

		public static Object LoadAssetAtPath(string assetPath, Type type)
		{
			return assets.TryGetValue(assetPath, out List<Object> list) ? list.FirstOrDefault(type.IsInstanceOfType) : null;
		}

		public static void AddObjectToAsset(Object objectToAdd, string path)
		{
			if (!assets.ContainsKey(path)) {
				assets[path] = new List<Object>();
			}
			assets[path].Add(objectToAdd);
		}
	}

	public static class PrefabUtility
	{
		public static Object CreateEmptyPrefab(string path)
		{
			var prefab = new GameObject(Path.GetFileNameWithoutExtension(path), false);
			AssetDatabase.assets[path] = new List<Object> { prefab };
			return prefab;
		}

		// The prefab takes a copy of the object; its file is written in plain text: the objects,
		// their components and each mesh's vertices and triangles.
		public static GameObject ReplacePrefab(GameObject go, Object targetPrefab)
		{
			string path = AssetDatabase.GetAssetPath(targetPrefab);
			GameObject copy = GameObject.Copy(go, false);
			List<Object> list = AssetDatabase.assets[path];
			list[0] = copy;
			var text = new StringBuilder();
			Write(text, copy, 0);
			foreach (Mesh mesh in list.OfType<Mesh>()) {
				text.Append("Mesh \"" + mesh.name + "\"\n");
				text.Append("  vertices " + mesh.vertexCount + ": " + string.Join(" ", mesh.vertices.Select(v => string.Format(CultureInfo.InvariantCulture, "({0:R} {1:R} {2:R})", v.x, v.y, v.z))) + "\n");
				text.Append("  triangles " + mesh.triangles.Length / 3 + ": " + string.Join(" ", mesh.triangles) + "\n");
			}
			File.WriteAllText(path, text.ToString());
			return copy;
		}

		private static void Write(StringBuilder text, GameObject go, int depth)
		{
			string pad = new string(' ', depth * 2);
			Transform t = go.transform;
			text.Append(pad + "GameObject \"" + go.name + "\" position " + t.localPosition + " rotation " + t.localRotation + " scale " + t.localScale + "\n");
			foreach (Component c in go.components.Skip(1)) {
				string detail = c is MeshFilter f ? " mesh \"" + f.sharedMesh?.name + "\""
					: c is MeshRenderer r ? " material \"" + r.sharedMaterial?.name + "\""
					: c is BoxCollider b ? " physic material \"" + b.sharedMaterial?.name + "\"" : string.Empty;
				text.Append(pad + "  " + c.GetType().Name + detail + "\n");
			}
			for (int i = 0; i < t.childCount; i++) {
				Write(text, t.GetChild(i).gameObject, depth + 1);
			}
		}

		// Puts a copy of the prefab in the scene.
		public static Object InstantiatePrefab(Object target)
		{
			GameObject copy = GameObject.Copy((GameObject)target, true);
			copy.AwakeAll();
			return copy;
		}
	}
}

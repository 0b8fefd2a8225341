/*
 * Opens the DFTubeCreator window through TubeCreatorExample's menu item and drives it with
 * EditorHost as a user would. Each draw rebuilds a preview GameObject that the window selects, so
 * PreviewObject and Preview read it from Selection; the last line of the drawn text gives its
 * vertex, triangle and collider counts. The tests cover the files written on close, how each
 * setting and built-in preset shapes the mesh, the geometry of a few presets, the collider
 * hierarchy, and the prefabs written by Create. PresetTests shares CONFIG, PRESETS, Open, Preview
 * and Choose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using LorvoNor.TubeCreator;
using UnityEditor;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The TubeCreator window opened through its menu item, repainted and used as the example does.
	public class TubeCreatorTests : WorkingFolder
	{
		internal const string CONFIG = "Assets/TubeCreator/Config.json";
		internal const string PRESETS = "Assets/TubeCreator/Data/Default.json";

		internal static DFTubeCreator Open()
		{
			// The menu item must succeed; the window it opens is then the focused one.
			Assert.True(EditorApplication.ExecuteMenuItem(TubeCreatorExample.MENU_ITEM));
			return (DFTubeCreator)EditorWindow.focusedWindow;
		}

		/// <summary>
		/// The preview is whatever the window left selected, so these helpers hold only after a
		/// Draw.
		/// </summary>
		internal static GameObject PreviewObject() { return (GameObject)Selection.activeObject; }
		internal static Mesh Preview() { return PreviewObject().GetComponent<MeshFilter>().sharedMesh; }

		internal static string Choose(DFTubeCreator window, string preset)
		{
			EditorHost.Set("Preset", preset);
			return EditorHost.Draw(window);
		}

		/// <summary>
		/// Trailing newlines are dropped so the stats line comes last.
		/// </summary>
		private static string LastLine(string text) { return text.TrimEnd('\n').Split('\n').Last(); }

		[Fact]
		public void OpenTakesTheBuiltInPresetsAndCloseWritesBothFiles()
		{
			DFTubeCreator window = Open();
			Assert.Equal(16, window.appPreset.tubeDataList.Count);
			Assert.StartsWith("Preset: Tube\n", EditorHost.Draw(window));
			window.Close();
			Assert.Null(EditorWindow.focusedWindow);
			// Close writes both files: the config names the presets file, and the presets file
			// holds the built-ins, Screw among them.
			Assert.Contains("\"presetPath\": \"Assets/TubeCreator/Data/Default.json\"", File.ReadAllText(CONFIG));
			Assert.Contains("\"name\": \"Screw\"", File.ReadAllText(PRESETS));
		}

		[Fact]
		public void ASecondOpenReadsBackTheSavedPresetsAndConfig()
		{
			DFTubeCreator window = Open();
			window.appPreset.tubeDataList.RemoveRange(1, 15);
			window.appConfig.objectName = "Pipe";
			window.Close();
			// Reset clears the host's editor state, so the second Open reads what Close wrote: one
			// preset, and a preview named from the saved object name.
			EditorHost.Reset();
			window = Open();
			Assert.Equal(new[] { "Tube" }, window.appPreset.tubeDataList.Select(d => d.name));
			EditorHost.Draw(window);
			Assert.Equal("Pipe", PreviewObject().name);
		}

		[Fact]
		public void AnIncompatibleConfigWarnsAndStillLoads()
		{
			Directory.CreateDirectory("Assets/TubeCreator");
			File.WriteAllText(CONFIG, "{\"version\": \"0.1\", \"objectName\": \"Old\", \"presetPath\": \"" + PRESETS + "\"}");
			DFTubeCreator window = Open();
			// A config at version 0.1 raises exactly one warning dialog, and its values are still
			// used.
			Assert.Contains("may be incompatible version", Assert.Single(EditorHost.dialogs));
			Assert.Equal("Old", window.appConfig.objectName);
		}

		[Fact]
		public void ARepaintBuildsThePreviewAndShowsItsStats()
		{
			DFTubeCreator window = Open();
			string last = LastLine(EditorHost.Draw(window));
			GameObject preview = PreviewObject();
			Mesh mesh = Preview();
			Assert.Equal("Tube", preview.name);
			Assert.Equal("Mesh", mesh.name);
			// The stats line gives triangles.Length as its triangle figure and 0 colliders.
			Assert.Equal(mesh.vertexCount + " vertices, " + mesh.triangles.Length + " triangles, 0 colliders", last);
			Assert.True(mesh.vertexCount > 0 && mesh.normals.Length == mesh.vertexCount);
		}

		/// <summary>
		/// Each row gives a control label, a value, and whether that value moves any preview
		/// vertex; a "#n" suffix names the nth control with that label, and the rows marked false
		/// must still rebuild the preview.
		/// </summary>
		public static IEnumerable<object[]> Settings()
		{
			yield return new object[] { "Surface", 1, true };
			yield return new object[] { "Height", 10, true };
			yield return new object[] { "Side Resolution", "4x", false };
			yield return new object[] { "Height#2", 3f, true };
			yield return new object[] { "Radius", 1f, true };
			yield return new object[] { "Curve", AnimationCurve.Linear(0, 1, 1, 0.5f), true };
			yield return new object[] { "Inside Height", 0.2f, true };
			yield return new object[] { "Thickness", 0.5f, true };
			yield return new object[] { "Angle", 90f, true };
			yield return new object[] { "Angle#2", 90f, true };
			yield return new object[] { "Direction", 90f, false };
			yield return new object[] { "Angle#3", 45f, true };
			yield return new object[] { "Magnitude", 1f, true };
			yield return new object[] { "Surface#2", 1, true };
			yield return new object[] { "Teeth", 4, false };
			yield return new object[] { "Rotation", new Vector3(0, 0, 90), true };
			yield return new object[] { "Scale", new Vector3(2, 1, 1), true };
			yield return new object[] { "UV Set", "Full", false };
			yield return new object[] { "Material", new Material(Shader.Find("Unlit")), false };
		}

		[Theory]
		[MemberData(nameof(Settings))]
		public void ChangingASettingRebuildsThePreview(string label, object value, bool movesVertices)
		{
			DFTubeCreator window = Open();
			EditorHost.Draw(window);
			GameObject before = PreviewObject();
			Vector3[] vertices = Preview().vertices;
			// Each value must be taken and must replace the preview, the old object then comparing
			// equal to null; the vertices move exactly when the row says so.
			EditorHost.Set(label, value);
			Assert.DoesNotContain("not taken", EditorHost.Draw(window));
			Assert.True(before == null);
			Assert.Equal(movesVertices, !vertices.SequenceEqual(Preview().vertices));
		}

		[Fact]
		public void APresetChosenWithItsFoldoutsClosedKeepsItsBendShiftAndMaterial()
		{
			DFTubeCreator window = Open();
			var red = new Material(Shader.Find("Unlit"));
			// The material is stored at a path and linked from Loop Slide, so choosing that preset
			// must load it from the path.
			AssetDatabase.AddObjectToAsset(red, "Assets/Red.mat");
			window.appPreset.tubeDataList.Single(d => d.name == "Loop Slide").materialPath = "Assets/Red.mat";
			// With the Shape and UV foldouts closed, choosing a preset must still bring all its
			// values; the vertices built this way must match those built with Shape open.
			EditorHost.Set("Shape", false);
			EditorHost.Set("UV", false);
			Choose(window, "Loop Slide");
			Vector3[] closed = Preview().vertices;
			Assert.Same(red, PreviewObject().GetComponent<MeshRenderer>().sharedMaterial);
			EditorHost.Set("Shape", true);
			Choose(window, "Tube");
			Choose(window, "Loop Slide");
			Assert.Equal(Preview().vertices, closed);
		}

		[Fact]
		public void EachBuiltInPresetBuildsAMesh()
		{
			DFTubeCreator window = Open();
			foreach (string name in window.appPreset.tubeDataList.Select(d => d.name).ToList()) {
				Choose(window, name);
				Assert.True(Preview().vertexCount > 0 && Preview().triangles.Length > 0, name);
			}
		}

		private static float Radius(Vector3 v) { return (float)Math.Sqrt(v.x * v.x + v.z * v.z); }

		[Fact]
		public void TheConeNarrowsToAPoint()
		{
			Choose(Open(), "Cone");
			Vector3[] v = Preview().vertices;
			// Cone: height 2, radius 0 at the top, 0.5 at the base and 0.25 at half height, so the
			// radius falls linearly.
			Assert.Equal(2, v.Max(p => p.y), 4);
			Assert.All(v.Where(p => p.y > 1.9999f), p => Assert.Equal(0, Radius(p), 4));
			Assert.Equal(0.5f, v.Where(p => p.y < 1e-4f).Max(Radius), 4);
			Assert.Equal(0.25f, v.Where(p => Math.Abs(p.y - 1) < 1e-4f).Max(Radius), 4);
		}

		[Fact]
		public void TheHalfTubeSpans180Degrees()
		{
			Choose(Open(), "Half Tube");
			Vector3[] v = Preview().vertices;
			// Every vertex has z ≥ 0 within float noise, and x spans -0.5 to 0.5: half a circle of
			// radius 0.5.
			Assert.All(v, p => Assert.True(p.z > -1e-5f));
			Assert.Equal(0.5f, v.Max(p => p.z), 4);
			Assert.Equal(-0.5f, v.Min(p => p.x), 4);
			Assert.Equal(0.5f, v.Max(p => p.x), 4);
		}

		// Welded by position, every edge of a closed surface is shared by exactly two triangles.
		[Fact]
		public void TheDonutBendsRoundUntilItsEndsMeet()
		{
			Choose(Open(), "Donut");
			Mesh mesh = Preview();
			Vector3[] v = mesh.vertices;
			int[] t = mesh.triangles;
			// Positions rounded to 4 places make vertices split at seams count as one when edges
			// are keyed.
			Func<int, string> key = i => Math.Round(v[i].x, 4) + " " + Math.Round(v[i].y, 4) + " " + Math.Round(v[i].z, 4);
			var edges = new Dictionary<string, int>();
			for (int i = 0; i < t.Length; i += 3) {
				for (int k = 0; k < 3; k++) {
					string a = key(t[i + k]), b = key(t[i + (k + 1) % 3]);
					string edge = string.CompareOrdinal(a, b) < 0 ? a + "|" + b : b + "|" + a;
					edges[edge] = edges.TryGetValue(edge, out int n) ? n + 1 : 1;
				}
			}
			Assert.All(edges.Values, n => Assert.Equal(2, n));
			// A circle 4 round has radius 4/(2π); the 0.2 tube radius adds the outer reach, so the
			// y span is twice that and the z span is the tube's width, 0.4.
			float ring = 4 / (2 * Mathf.PI) + 0.2f;
			Assert.Equal(2 * ring, v.Max(p => p.y) - v.Min(p => p.y), 2);
			Assert.Equal(0.4f, v.Max(p => p.z) - v.Min(p => p.z), 3);
		}

		private static List<Transform> Children(Transform t) { return Enumerable.Range(0, t.childCount).Select(t.GetChild).ToList(); }

		[Fact]
		public void CollidersGoUnderTheColliderObjectAGroupPerSurface()
		{
			DFTubeCreator window = Open();
			Choose(window, "Cone");
			// This Surface#3 mask yields an Outside and a Bottom group under one Collider child,
			// with 20 × 20 boxes outside and 20 on the bottom.
			EditorHost.Set("Surface#3", 1 | 16 | 32);
			string last = LastLine(EditorHost.Draw(window));
			Transform root = Children(PreviewObject().transform).Single();
			Assert.Equal("Collider", root.gameObject.name);
			Assert.Equal(new[] { "Outside", "Bottom" }, Children(root).Select(c => c.gameObject.name));
			int boxes = Children(root).Sum(c => c.childCount);
			Assert.Equal(20 * 20 + 20, boxes);
			Assert.EndsWith(", " + boxes + " colliders", last);
			Assert.All(Children(root).SelectMany(Children), b => Assert.NotNull(b.gameObject.GetComponent<BoxCollider>()));
		}

		[Fact]
		public void ColliderSizeThicknessDivisionAndMaterialShapeTheBoxes()
		{
			DFTubeCreator window = Open();
			Choose(window, "Cone");
			EditorHost.Set("Surface#3", 1);
			EditorHost.Draw(window);
			// Read anew on each call, because every draw replaces the preview.
			Func<List<Vector3>> boxes = () => Children(Children(Children(PreviewObject().transform).Single()).Single()).Select(b => b.localScale).ToList();
			float large = boxes().Sum(s => s.x);
			EditorHost.Set("Size", "Small");
			EditorHost.Draw(window);
			Assert.True(boxes().Sum(s => s.x) < large);
			var material = new PhysicMaterial();
			EditorHost.Set("Thickness#2", 0.3f);
			EditorHost.Set("PhysicMaterial", material);
			// Without mesh division the grid comes from Height#3 and Side#2, 4 × 8 = 32 boxes,
			// each 0.3 deep and carrying the chosen PhysicMaterial.
			EditorHost.Set("Use Mesh Division", false);
			EditorHost.Draw(window);
			EditorHost.Set("Height#3", 4);
			EditorHost.Set("Side#2", 8);
			EditorHost.Draw(window);
			Assert.Equal(32, boxes().Count);
			Assert.All(boxes(), s => Assert.Equal(0.3f, s.z, 4));
			Assert.Same(material, Children(Children(PreviewObject().transform).Single()).Single().GetChild(0).gameObject.GetComponent<BoxCollider>().sharedMaterial);
		}

		[Fact]
		public void CreateWritesNumberedPrefabsAndSelectsTheNewInstance()
		{
			DFTubeCreator window = Open();
			EditorHost.Draw(window);
			int vertices = Preview().vertexCount;
			// Each Create writes the next numbered prefab, holding the preview's vertex count, and
			// selects the new scene instance of the same name.
			for (int n = 1; n <= 2; n++) {
				EditorHost.Click("Create");
				EditorHost.Draw(window);
				string prefab = File.ReadAllText("Assets/Prefabs/Tube " + n + ".prefab");
				Assert.StartsWith("GameObject \"Tube " + n + "\"", prefab);
				Assert.Contains("Mesh \"Mesh\"\n  vertices " + vertices + ": ", prefab);
				Assert.Equal("Tube " + n, Selection.activeObject.name);
				Assert.Same(Selection.activeObject, GameObject.Find("Tube " + n));
			}
		}
	}
}

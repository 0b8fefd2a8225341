/*
 * Calls the TubeCreator's helpers directly, with no window: DFTubePreset.SortByName on small
 * lists, and LorvoNorUtil's builders for colliders, meshes and file names on hand-made input.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LorvoNor.TubeCreator;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class RuleTests : WorkingFolder
	{
		/// <summary>
		/// Presets with only a name set; every other field keeps its default.
		/// </summary>
		private static DFTubePreset Presets(params string[] names)
		{
			var p = new DFTubePreset();
			p.tubeDataList.AddRange(names.Select(n => new DFTubeData { name = n }));
			return p;
		}

		[Fact]
		public void SortByNameSortsBothWaysAndFollowsTheChosenPreset()
		{
			DFTubePreset p = Presets("Cone", "Tube", "Bowl");
			// The second argument picks the order and the third the chosen index; the result is
			// that preset's new index: Tube, chosen at 1, ends at 2 in ascending order, and Bowl,
			// chosen at 0, ends at 2 in descending order.
			Assert.Equal(2, p.SortByName(1, 1));
			Assert.Equal(new[] { "Bowl", "Cone", "Tube" }, p.tubeDataList.Select(d => d.name));
			Assert.Equal(2, p.SortByName(2, 0));
			Assert.Equal(new[] { "Tube", "Cone", "Bowl" }, p.tubeDataList.Select(d => d.name));
		}

		[Fact]
		public void SortByNameLeavesFewerThanTwoPresets()
		{
			// With no preset or one, 0 comes back and the list is left as it was.
			Assert.Equal(0, Presets().SortByName(1, 0));
			DFTubePreset one = Presets("Tube");
			Assert.Equal(0, one.SortByName(2, 0));
			Assert.Equal("Tube", one.tubeDataList[0].name);
		}

		// A trapezoid: bottom edge 4, top edge 2, sides of length sqrt(2), height 1.
		[Theory]
		[InlineData(0, 4f, 1.41421f)]
		[InlineData(1, 3f, 1f)]
		[InlineData(2, 2f, 1.41421f)]
		public void MakeColliderObjectSizesTheBoxLargeMediumOrSmall(int size, float x, float y)
		{
			var material = new PhysicMaterial();
			// Large takes the bottom edge 4 and the side √2, medium the mid-width 3 and the height
			// 1, small the top edge 2 and √2; the depth is the 0.1 thickness and the box sits at
			// mid-height 0.5.
			GameObject box = LorvoNorUtil.MakeColliderObject(new Vector3(-2, 0, 0), new Vector3(2, 0, 0), new Vector3(-1, 1, 0), new Vector3(1, 1, 0), 0.1f, size, 1e-8f, material);
			Vector3 scale = box.transform.localScale;
			Assert.Equal(x, scale.x, 4);
			Assert.Equal(y, scale.y, 4);
			Assert.Equal(0.1f, scale.z, 4);
			Assert.Equal(0.5f, box.transform.localPosition.y, 4);
			Assert.Same(material, box.GetComponent<BoxCollider>().sharedMaterial);
		}

		[Fact]
		public void MakeColliderObjectMakesNothingUnderTheMinimumSize()
		{
			float d = 1e-5f;
			// A square 1e-5 on a side falls under the 1e-8 minimum, so no object is made.
			Assert.Null(LorvoNorUtil.MakeColliderObject(Vector3.zero, new Vector3(d, 0, 0), new Vector3(0, d, 0), new Vector3(d, d, 0), 0.1f, 0, 1e-8f, null));
		}

		[Fact]
		public void GetDuplicationRemovedMeshDropsUnusedVerticesAndShiftsIndices()
		{
			var vertices = new List<Vector3> { new Vector3(0, 0, 0), new Vector3(9, 9, 9), new Vector3(1, 0, 0), new Vector3(9, 9, 8), new Vector3(0, 1, 0) };
			var uv = vertices.Select(v => new Vector2(v.x, v.y)).ToList();
			var uv2 = vertices.Select(v => new Vector2(v.z, 0)).ToList();
			// Vertices 1 and 3 belong to no triangle and are dropped; indices 0, 2, 4 become 0, 1,
			// 2, and the uv list is cut the same way.
			Mesh mesh = LorvoNorUtil.GetDuplicationRemovedMesh(vertices, new List<int> { 0, 2, 4 }, uv, uv2, false, vertices);
			Assert.Equal(new[] { vertices[0], vertices[2], vertices[4] }, mesh.vertices);
			Assert.Equal(new[] { 0, 1, 2 }, mesh.triangles);
			Assert.Equal(new[] { uv[0], uv[2], uv[4] }, mesh.uv);
		}

		[Fact]
		public void MakeUniqueFileNameTakesTheFirstFreeNumber()
		{
			Directory.CreateDirectory("Assets/Prefabs");
			var obj = new GameObject("Tube");
			// The object is renamed to the chosen name; once Tube 1.prefab exists, the next call
			// takes 2.
			Assert.Equal("Assets/Prefabs/Tube 1.prefab", LorvoNorUtil.MakeUniqueFileName(obj, "Assets/Prefabs", "prefab", 99));
			Assert.Equal("Tube 1", obj.name);
			File.WriteAllText("Assets/Prefabs/Tube 1.prefab", string.Empty);
			obj.name = "Tube";
			Assert.Equal("Assets/Prefabs/Tube 2.prefab", LorvoNorUtil.MakeUniqueFileName(obj, "Assets/Prefabs", "prefab", 99));
		}
	}
}

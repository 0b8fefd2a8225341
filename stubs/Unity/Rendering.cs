// Stands in for Unity's meshes and materials (UnityEngine). Nothing is drawn: there is no
// renderer here.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Mesh : Object
	{
		private Vector3[] meshVertices = new Vector3[0];
		private int[] meshTriangles = new int[0];
		private Vector2[] meshUv = new Vector2[0];
		private Vector2[] meshUv2 = new Vector2[0];
		private Vector3[] meshNormals = new Vector3[0];

		public Vector3[] vertices { get { return (Vector3[])meshVertices.Clone(); } set { meshVertices = (Vector3[])value.Clone(); } }
		public int[] triangles { get { return (int[])meshTriangles.Clone(); } set { meshTriangles = (int[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])meshUv.Clone(); } set { meshUv = (Vector2[])value.Clone(); } }
		public Vector2[] uv2 { get { return (Vector2[])meshUv2.Clone(); } set { meshUv2 = (Vector2[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])meshNormals.Clone(); } set { meshNormals = (Vector3[])value.Clone(); } }
		public int vertexCount { get { return meshVertices.Length; } }

		// Each vertex takes the average of the normals of the triangles that use it, weighted by
		// their areas.
		public void RecalculateNormals()
		{
			var n = new Vector3[meshVertices.Length];
			for (int i = 0; i + 2 < meshTriangles.Length; i += 3) {
				int a = meshTriangles[i], b = meshTriangles[i + 1], c = meshTriangles[i + 2];
				Vector3 face = Vector3.Cross(meshVertices[b] - meshVertices[a], meshVertices[c] - meshVertices[a]);
				n[a] += face;
				n[b] += face;
				n[c] += face;
			}
			for (int i = 0; i < n.Length; i++) {
				n[i] = n[i].normalized;
			}
			meshNormals = n;
		}

		// Bounds are not kept: nothing here reads them.
		public void RecalculateBounds()
		{
		}

		// A unit cube around the origin, four vertices a face.
		internal static Mesh Cube()
		{
			var v = new List<Vector3>();
			var t = new List<int>();
			Vector3[] axes = { new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 0, 1) };
			for (int i = 0; i < 6; i++) {
				Vector3 n = axes[i % 3] * (i < 3 ? 1 : -1);
				Vector3 u = axes[(i + 1) % 3];
				Vector3 w = Vector3.Cross(n, u);
				int s = v.Count;
				v.Add((n - u - w) / 2);
				v.Add((n + u - w) / 2);
				v.Add((n + u + w) / 2);
				v.Add((n - u + w) / 2);
				t.AddRange(new[] { s, s + 1, s + 2, s, s + 2, s + 3 });
			}
			var mesh = new Mesh { name = "Cube", vertices = v.ToArray(), triangles = t.ToArray() };
			mesh.RecalculateNormals();
			return mesh;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class MeshRenderer : Component
	{
		public Material sharedMaterial;
	}

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		internal static readonly Material Default = new Material(Shader.Find("Standard")) { name = "Default-Material" };

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Shader shader;
	}

	// No camera renders here; with no scene view nothing asks one for a point.
	public class Camera : Component
	{
		public Vector3 ViewportToWorldPoint(Vector3 position) { throw new NotSupportedException("no camera renders here"); }
	}
}

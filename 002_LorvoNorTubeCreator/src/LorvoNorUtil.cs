using UnityEngine;
using UnityEditor;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace LorvoNor.TubeCreator
{
	//------------------------------------------------------------------
	/// <summary>
	/// General Util
	/// </summary>
	public class LorvoNorUtil
	{
		public static string appName;

		//------------------------------------------------------------------
		/// <summary>
		/// Get relative path from current project directory
		/// </summary>
		/// <param name="fullPath">path with drive letter and directories</param>
		/// <returns>path from project directory</returns>
		public static string GetRelativePath(string fullPath)
		{
			Uri pathUri = new Uri(Application.dataPath);
			Uri fileUri = new Uri(fullPath);
			Uri relativeUri = pathUri.MakeRelativeUri(fileUri);
			return relativeUri.ToString();
		}

		//------------------------------------------------------------------
		/// <summary>
		/// Make json string from class and save
		/// </summary>
		/// <returns>true:success false:failed</returns>
		/// <param name="path">file path to save</param>
		/// <param name="t">class to save</param>
		/// <typeparam name="T">the class to save</typeparam>
		public static bool SaveJson<T>(string path, T t)
		{
			bool result = false;
			try {
				string directory = Path.GetDirectoryName(path);
				// The parent folder is created first because StreamWriter does not create missing
				// directories.
				CheckAndCreateFolder(directory);
				string json = JsonUtility.ToJson(t, true);
				using (StreamWriter sw = new StreamWriter(path)) {
					sw.Write(json);
				}
				result = true;
			}
			catch (Exception e) {
				EditorUtility.DisplayDialog(appName, "Failed to save:\n" + path + "\n\n" + e.Message, "OK");
			}
			// The refresh runs even when the write failed, so the asset view stays in step with
			// whatever ended up on disk.
			AssetDatabase.Refresh();
			return result;
		}

		//------------------------------------------------------------------
		/// <summary>
		/// Load json file and make class
		/// </summary>
		/// <returns>the class to load, null:failed to load</returns>
		/// <param name="path">json file to load</param>
		/// <param name="requiredWord">word the file must contain, null or empty:no check</param>
		/// <typeparam name="T">the class to load</typeparam>
		public static T LoadJson<T>(string path, string requiredWord) where T:class
		{
			T t = null;
			try {
				if (File.Exists(path)) {
					// File.Exists resolves the path against the working directory, but the read
					// goes through Application.dataPath, so the path must start with a
					// six-character folder name such as "Assets"; a shorter path throws and is
					// reported as a load failure.
					FileInfo fi = new FileInfo(Application.dataPath + path.Substring(6)); // cut "assets"
					string json;
					using (StreamReader sr = new StreamReader(fi.OpenRead(), Encoding.UTF8)) {
						json = sr.ReadToEnd();
					}
                    // An empty or null requiredWord skips the check; otherwise a plain substring
                    // match anywhere in the text, keys and values alike, is enough to accept the
                    // file.
                    if ((requiredWord != null) && (requiredWord != string.Empty)) {
                        if (!json.Contains(requiredWord)) {
                            throw new Exception("File Mismatch");
                        }
                    }
					// A missing file gives no dialog and returns null, the same result as a failed
					// parse, so callers cannot tell the two apart.
					t = JsonUtility.FromJson<T>(json);
				}
			}
			catch (Exception e) {
				EditorUtility.DisplayDialog(appName, "Failed to load:\n" + path + "\n\n" + e.Message, "OK");
			}
			return t;
		}

		//------------------------------------------------------------------
		/// <summary>
		/// Check the folder and create folder if it doesn't exist
		/// </summary>
		/// <returns>true:success false:failed</returns>
		/// <param name="folder">folder path to check</param>
		public static bool CheckAndCreateFolder(string folder)
		{
			bool result = true;
			// Both separators are accepted and empty segments dropped, so "Assets//A\\B" gives
			// Assets, A, B; the first segment is taken to exist already and is never created.
			string[] subfolders = folder.Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
			string accFolder = subfolders[0];
			for (int i = 1; i < subfolders.Length; i++) {
				string checkfolder = accFolder + "/" + subfolders[i];
				if (!Directory.Exists(checkfolder)) {
					try {
						AssetDatabase.CreateFolder(accFolder, subfolders[i]);
					}
					catch (Exception e) {
						EditorUtility.DisplayDialog(appName, "Failed to create folder:\n" + folder + "\n\n" + e.Message, "OK");
						result = false;
						break;
					}
				}
				// The accumulated path always advances, whether the folder existed or was just
				// created, so each level is created under its parent.
				accFolder = accFolder + "/" + subfolders[i];
			}
			AssetDatabase.Refresh();
			return result;
		}

		//------------------------------------------------------------------
		/// <summary>
		/// Make file path without duplication, and change the name of the object if it has duplication.
		/// </summary>
		/// <returns>unique path, empty:failed</returns>
		/// <param name="obj">GameObject including name for file</param>
		/// <param name="folder">target folder</param>
		/// <param name="extension">file extension</param>
		/// <param name="maxCount">number of trials finding unique name</param>
		public static string MakeUniqueFileName(GameObject obj, string folder, string extension, int maxCount)
		{
			string result = string.Empty;
			// Numbering starts at 1, so even a free bare name gets a suffix: "Tube" becomes "Tube
			// 1", or "Tube 2" if "Tube 1" is taken.
			int count = 1;
			string name = string.Empty;
			string path = string.Empty;
			while (count <= maxCount) {
				name = obj.name + " " + count;
				path = folder + "/" + name + "." + extension;
				if (!File.Exists(path)) {
					result = path;
					// The object is renamed only on success, so the prefab name matches its file
					// name; on failure the name is left unchanged.
					obj.name = name;
					break;
				}
				count++;
			}
			if (result.Length == 0) {
				string message = "Faild to save:\n" + path;
				// A maxCount of zero or less also ends here, and the dialog names the last path
				// that was tried, or an empty path when the loop never ran.
				if (count > maxCount) {
					message += "\n\nDelete unnecessary files in '" + folder + "'.";
				}
				EditorUtility.DisplayDialog(appName, message, "OK");
			}
			return result;
		}

		//------------------------------------------------------------------
		/// <summary>
		/// Round value by precision
		/// </summary>
		/// <returns>rounded value</returns>
		/// <param name="value">value to round</param>
		/// <param name="precision">1, 0.1, 0.01, 0.001 etc.</param>
		public static float RoundPrecision(float value, float precision)
		{
			// Example: value 1.234 with precision 0.01 gives Round(123.4) * 0.01 = 1.23. A
			// precision of zero divides by zero.
			return Mathf.Round(value / precision) * precision;
		}

		//------------------------------------------------------------------
		/// <summary>
		/// Round Vector2.x and .y by precision
		/// </summary>
		/// <returns>rounded value</returns>
		/// <param name="value">value to round</param>
		/// <param name="precision">1, 0.1, 0.01, 0.001 etc.</param>
		public static Vector2 RoundPrecision(Vector2 value, float precision)
		{
			value.x = RoundPrecision(value.x, precision);
			value.y = RoundPrecision(value.y, precision);
			return value;
		}

		//------------------------------------------------------------------
		/// <summary>
		/// Round x and y by precision, make Vector2 out
		/// </summary>
		/// <returns>rounded value</returns>
		/// <param name="x">value to round</param>
		/// <param name="y">value to round</param>
		/// <param name="precision">1, 0.1, 0.01, 0.001 etc.</param>
		public static Vector2 RoundPrecision(float x, float y, float precision)
		{
			return new Vector2(RoundPrecision(x, precision), RoundPrecision(y, precision));
		}

		//------------------------------------------------------------------
		/// <summary>
		/// Round Vector3.x, .y, .z by precision
		/// </summary>
		/// <returns>rounded value</returns>
		/// <param name="value">value to round</param>
		/// <param name="precision">1, 0.1, 0.01, 0.001 etc.</param>
		public static Vector3 RoundPrecision(Vector3 value, float precision)
		{
			value.x = RoundPrecision(value.x, precision);
			value.y = RoundPrecision(value.y, precision);
			value.z = RoundPrecision(value.z, precision);
			return value;
		}

		//------------------------------------------------------------------
		/// <summary>
		/// 2D rotation, make result value on x and y.
		/// </summary>
		/// <param name="x">x of vector to rotate</param>
		/// <param name="y">y of vector to rotate</param>
		/// <param name="rad">angle</param>
		public static void Rot2DRef(ref float x, ref float y, float rad)
		{
			float s = Mathf.Sin(rad);
			float c = Mathf.Cos(rad);
			float _x = x; // because x'=xcos-ysin, uses same name x, need temprary value
			x = _x * c - y * s; 
			y = _x * s + y * c; 
		}

		//------------------------------------------------------------------
		/// <summary>
		/// 2D rotation, make rotated vector out.
		/// </summary>
		/// <returns>rotated vector</returns>
		/// <param name="x">x of vector to rotate</param>
		/// <param name="y">y of vector to rotate</param>
		/// <param name="rad">angle</param>
		public static Vector2 Rot2D(float x, float y, float rad)
		{
			Vector2 value = new Vector2();
			float s = Mathf.Sin(rad);
			float c = Mathf.Cos(rad);
			value.x = x * c - y * s; 
			value.y = x * s + y * c; 
			return value;
		}

		//------------------------------------------------------------------
		/// <summary>
		/// Get rotation from three axis vector
		/// </summary>
		/// <returns>rotation</returns>
		/// <param name="x">new x axis vector</param>
		/// <param name="y">new y axis vector</param>
		/// <param name="z">new z axis vector</param>
		public static Quaternion GetRotation(Vector3 x, Vector3 y, Vector3 z)
		{
			// The axes are aligned in order, x first, then the already-rotated y, then z; each
			// step turns the result of the one before, so the product is applied right to left.
			Quaternion q1 = Quaternion.FromToRotation(new Vector3(1, 0, 0), x);	// rotate to x axis
			Quaternion q2 = Quaternion.FromToRotation(q1 * new Vector3(0, 1, 0), y); // rotate y axis
			Quaternion q3 = Quaternion.FromToRotation(q2 * q1 * new Vector3(0, 0, 1), z);	// rotate z axis
			// The three input axes are expected to be orthogonal; otherwise the later steps undo
			// part of the earlier alignment.
			return q3 * q2 * q1;
		}

		//------------------------------------------------------------------
		/// <summary>
		/// Remove duplications, and remove if it has no triangle.
		/// </summary>
		/// <returns>the mesh without duplication</returns>
		/// <param name="vertexList">vertex of the mesh</param>
		/// <param name="triangleList">triangle of the mesh</param>
		/// <param name="uv">uv of the mesh</param>
		/// <param name="uv2">uv2 of the mesh</param>
		/// <param name="swapUV">if only uv and uv2 are used, set true</param>
		/// <param name="normalList">normal of the mesh</param>
		public static Mesh GetDuplicationRemovedMesh(
			List<Vector3> vertexList, List<int> triangleList,
			List<Vector2> uv, List<Vector2> uv2, bool swapUV,
			List<Vector3> normalList)
		{
			List<Vector3> verticesNew = new List<Vector3>();
			List<Vector2> uvNew = new List<Vector2>();
			List<Vector2> uvNew2 = new List<Vector2>();
			List<Vector3> normalNew = new List<Vector3>();
			int[] tri = triangleList.ToArray();

			int idxNew = 0;
			for (int idx = 0; idx < vertexList.Count; idx++) {
				// A vertex is kept only if some triangle refers to it; uv, uv2 and normals must
				// have at least as many entries as vertexList.
				if (triangleList.Contains(idx)) {
					verticesNew.Add(vertexList[idx]);
					uvNew.Add(uv[idx]);
					uvNew2.Add(uv2[idx]);
					if (normalList != null) {
						normalNew.Add(normalList[idx]);
					}
					idxNew++;
				} else {
					// Every index above the current new position is shifted down by one, so the
					// remaining triangle indices follow the compacted list. Example: with vertices
					// 0..3 and vertex 1 unused, indices 2 and 3 become 1 and 2.
					for (int j = 0; j < tri.Length; j++) {
						if (tri[j] > idxNew) {
							tri[j]--;
						}
					}
				}
			}

			Mesh result = new Mesh();
			// When no vertex is used, an empty Mesh is returned with no triangles set.
			if (verticesNew.Count > 0) {
				result.vertices = verticesNew.ToArray();
				if (swapUV) {
					result.uv = uvNew2.ToArray();
					result.uv2 = uvNew.ToArray();
				} else {
					result.uv = uvNew.ToArray();
					result.uv2 = uvNew2.ToArray();
				}
				result.triangles = tri;
				// Normals are always assigned; when normalList is null an empty array is assigned.
				result.normals = normalNew.ToArray();
			}
			return result;
		}

		//------------------------------------------------------------------
		/// <summary>
		/// Save prefab from GameObject
		/// </summary>
		/// <param name="tempObject">GameObject to save</param>
		/// <param name="meshList">list of mesh to record in asset</param>
		/// <param name="path">file path to save</param>
		public static GameObject CreatePrefab(GameObject tempObject, List<Mesh> meshList, string path)
		{
			// 1. Create empty prefab
			UnityEngine.Object myPrefab = PrefabUtility.CreateEmptyPrefab(path);
			// 2. Add mesh to empty prefab 
			for (int count = 0; count < meshList.Count; count++) {
				// The meshes are stored inside the prefab asset so its MeshFilters still point at
				// them after the temporary object is gone.
				AssetDatabase.AddObjectToAsset(meshList[count], path);
			}
			// 3. Generate final prefab as new 
			PrefabUtility.ReplacePrefab(tempObject, myPrefab);
			// Refresh before loading so LoadAssetAtPath finds the prefab that was just written.
			AssetDatabase.Refresh();
			// 4. Load final prefab
			UnityEngine.Object prefabNew = AssetDatabase.LoadAssetAtPath(path, typeof(GameObject));
			// 5. Instantiate final prefab
			GameObject go = (GameObject)PrefabUtility.InstantiatePrefab(prefabNew);
			// 6. Data copy from temporary Gameobject
			go.transform.localPosition = tempObject.transform.localPosition;
			go.transform.localRotation = tempObject.transform.localRotation;
			go.transform.localScale = tempObject.transform.localScale;
			return go;
		}

		//------------------------------------------------------------------
		/// <summary>
		/// Save GameObject asset for one mesh
		/// </summary>
		/// <param name="tempObject">GameObject to save</param>
		/// <param name="path">file path to save</param>
		public static GameObject CreatePrefab(GameObject tempObject, string path)
		{
			Mesh m = tempObject.GetComponent<MeshFilter>().sharedMesh;
			List<Mesh> meshList = new List<Mesh>();
			meshList.Add(m);
			return CreatePrefab(tempObject, meshList, path);
		}

		//------------------------------------------------------------------
		/// <summary>
		/// Make box collider as a child
		/// </summary>
		/// <returns>the child collider GameObject</returns>
		/// <param name="dl">bottom left vertex on the cube</param>
		/// <param name="dr">bottom right vertex on the cube</param>
		/// <param name="ul">upper left vertex on the cube</param>
		/// <param name="ur">upper right vertex on the cube</param>
		/// <param name="thickness">collider thickness</param>
		/// <param name="size">0:large (longer edge), 1:medium (average edge), 2:small (shorter edge)</param>
		/// <param name="minSizeSqr">minimum squared size of collider to make it</param>
		/// <param name="physicMaterial">physic material of collider</param>
		public static GameObject MakeColliderObject(
			Vector3 dl, Vector3 dr, Vector3 ul, Vector3 ur,
			float thickness, int size, float minSizeSqr, PhysicMaterial physicMaterial)
		{
			GameObject child = null;

			// Check geometry
			Vector3 dirDown = dl - dr;
			Vector3 dirUp = ul - ur;
			// The edges are taken as dl-dr and ul-ur, so averaging them gives the mean bottom/top
			// direction for the medium size.
			Vector3 center1 = (dirDown + dirUp) / 2.0f;
			Vector3 dir1;
			if (size == 1) {	// medium
				dir1 = center1;
			} else if (size == 2) {	// small
				if (dirDown.sqrMagnitude < dirUp.sqrMagnitude) {
					dir1 = dirDown;
				} else {
					dir1 = dirUp;
				}
			} else {	// large
				if (dirDown.sqrMagnitude > dirUp.sqrMagnitude) {
					dir1 = dirDown;
				} else {
					dir1 = dirUp;
				}
			}

			Vector3 dirLeft = ul - dl;
			Vector3 dirRight = ur - dr;
			Vector3 center2 = (dirLeft + dirRight) / 2.0f;
			Vector3 dir2;
			if (size == 1) {	// medium
				dir2 = center2;
			} else if (size == 2) {	// small
				if (dirLeft.sqrMagnitude < dirRight.sqrMagnitude) {
					dir2 = dirLeft;
				} else {
					dir2 = dirRight;
				}
			} else {	// large
				if (dirLeft.sqrMagnitude > dirRight.sqrMagnitude) {
					dir2 = dirLeft;
				} else {
					dir2 = dirRight;
				}
			}

			// measure box size
			float x = dir1.magnitude;
			float y = dir2.magnitude;

			// adjust angle
			if (Mathf.RoundToInt(Mathf.Abs(Vector3.Angle(center1, center2) - 90.0f) * 1000.0f) > 0) {
				if (center1.sqrMagnitude > center2.sqrMagnitude) {
					center2 = Vector3.ProjectOnPlane(center2, center1);
					y = center2.magnitude;
				} else {
					center1 = Vector3.ProjectOnPlane(center1, center2);
					x = center1.magnitude;
				}
			}

			// Pieces whose squared mean edges fall below minSizeSqr return null with no object
			// created.
			if ((center1.sqrMagnitude >= minSizeSqr) && (center2.sqrMagnitude >= minSizeSqr)) {
				// make object
				child = new GameObject();
				// The box is given its size through the transform scale, so the BoxCollider keeps
				// its default unit size.
				child.transform.localScale = new Vector3(x, y, thickness);
				BoxCollider col = child.AddComponent<BoxCollider>();
				col.sharedMaterial = physicMaterial;
				center1 = Vector3.Normalize(center1);
				center2 = Vector3.Normalize(center2);
				Vector3 normal = Vector3.Cross(center1, center2);
				child.transform.localRotation = GetRotation(center1, center2, normal);
				child.transform.localPosition = (dl + dr + ul + ur) / 4;
			}

			// return
			return child;
		}

		//------------------------------------------------------------------
		/// <summary>
		/// Destroy children of GameObject that have no child
		/// </summary>
		/// <param name="go">target GameObject</param>
		public static void DeleteChildHaveNoGrandchild(GameObject go)
		{
			if (go != null) {
				for (int i = go.transform.childCount - 1; i >= 0; i--) {
					Transform t = go.transform.GetChild(i);
					// Children are visited from last to first so destroying one does not shift the
					// indices still to be visited.
					if (t.childCount == 0) {
						UnityEngine.Object.DestroyImmediate(t.gameObject);
					}
				}
			}
		}

		//------------------------------------------------------------------
		/// <summary>
		/// Copy curve keys
		/// </summary>
		/// <returns>curve key</returns>
		/// <param name="srcKeys">curve key to be copied</param>
		public static Keyframe[] CopyCurveKeys(Keyframe[] srcKeys)
		{
			Keyframe[] dstKeys = null;
			if (srcKeys != null) {
				dstKeys = new Keyframe[srcKeys.Length];
				for (int i = 0; i < srcKeys.Length; i++) {
					// A new array of Keyframe values is returned, so changes to it do not alter
					// srcKeys; null input returns null.
					dstKeys[i] = new Keyframe();
					dstKeys[i].time = srcKeys[i].time;
					dstKeys[i].value = srcKeys[i].value;
					dstKeys[i].inTangent = srcKeys[i].inTangent;
					dstKeys[i].outTangent = srcKeys[i].outTangent;
					dstKeys[i].tangentMode = srcKeys[i].tangentMode;
				}
			}
			return dstKeys;
		}

		//------------------------------------------------------------------
		/// <summary>
		/// Copy animation curve with wrap mode
		/// </summary>
		/// <param name="dst">after the copy</param>
		/// <param name="src">curve to be copied</param>
		public static void CopyCurve(AnimationCurve dst, AnimationCurve src)
		{
			// The keys are set first and the wrap modes after; every key is replaced, not merged.
			dst.keys = LorvoNorUtil.CopyCurveKeys(src.keys);
			dst.preWrapMode = src.preWrapMode;
			dst.postWrapMode = src.postWrapMode;
		}

		//------------------------------------------------------------------
		/// <summary>
		/// Add key for AnimationCurve
		/// </summary>
		/// <param name="curve">key will be added to</param>
		/// <param name="time">key time to be added</param>
		/// <param name="value">key value to be added</param>
		/// <param name="inTangent">key inTangent to be added</param>
		/// <param name="outTangent">key outTangent to be added</param>
		public static void AddCurveKey(AnimationCurve curve, float time, float value, float inTangent, float outTangent)
		{
			Keyframe key = new Keyframe();
			key.time = time;
			key.value = value;
			key.inTangent = inTangent;
			key.outTangent = outTangent;
			curve.AddKey(key);
		}

		//------------------------------------------------------------------
		/// <summary>
		/// Move key for AnimationCurve
		/// </summary>
		/// <param name="curve">target curve</param>
		/// <param name="idx">target key index</param>
		/// <param name="time">key time to be changed</param>
		/// <param name="value">key value to be changed</param>
		/// <param name="inTangent">key inTangent to be changed</param>
		/// <param name="outTangent">key outTangent to be changed</param>
		public static void MoveCurveKey(AnimationCurve curve, int idx, float time, float value, float inTangent, float outTangent)
		{
			// Keyframe is a struct, so edits to the copy take effect only through MoveKey.
			Keyframe key = curve[idx];
			key.time = time;
			key.value = value;
			key.inTangent = inTangent;
			key.outTangent = outTangent;
			curve.MoveKey(idx, key);
		}

		public static void ShiftCurveValue(AnimationCurve curve, float value)
		{
			// MoveKey may reorder keys by time, but only values change here, so the indices stay
			// valid. The value is subtracted: passing 2 lowers every key by 2.
			for (int i = 0; i < curve.keys.Length; i++) {
				Keyframe key = curve.keys[i];
				key.value -= value;
				curve.MoveKey(i, key);
			}
		}

		//------------------------------------------------------------------
		/// <summary>
		/// Move key tangent only for x/y curve
		/// </summary>
		/// <param name="curve">target curve</param>
		/// <param name="idx">target key index</param>
		/// <param name="inTangent">key inTangent to be changed</param>
		/// <param name="outTangent">key outTangent to be changed</param>
		public static void MoveCurveKeyTangent(AnimationCurve curve, int idx, float inTangent, float outTangent)
		{
			Keyframe key = curve[idx];
			key.inTangent = inTangent;
			key.outTangent = outTangent;
			curve.MoveKey(idx, key);
		}
	} // class LorvoNorUtil
}

/*
 * A Unity editor window that builds a revolved mesh, with optional box colliders, from parameters
 * edited in its GUI, shows it as a scene preview and saves it as a prefab. OnGUI copies control
 * values or a chosen preset into appData and raises change flags. Any change makes CreatePreview
 * call CreateMesh, which runs one or two passes. Each pass first fills the sample lists and trig
 * tables (CalcAdjHeight, then CalcAdjSide), then fills the shared vertex, UV and triangle lists
 * for walls, caps and section faces, and CreateMeshObject turns what the last pass left into a
 * Mesh. The preview's transform is backed up on every destroy, so each rebuild appears where the
 * user left the last one.
 */
using UnityEngine;
using UnityEditor;
using System.IO;
using System.Collections.Generic;
using System;

namespace LorvoNor.TubeCreator
{
	/// <summary>
	/// The window's fields and lists are shared working state: geometry methods write them and
	/// later steps of the same rebuild read them, so the call order inside CreateMesh matters.
	/// </summary>
	public class DFTubeCreator : EditorWindow
	{
		/// <summary>
		/// Static copy of the configured name, used as the window title and as the title of every
		/// dialog this window shows.
		/// </summary>
		public static string appName = DFTubeConfig.appName;
		/// <summary>
		/// Supplies file paths, object and mesh names and the limits used by sliders and buttons
		/// (maxDivisionHeight, maxPresetCount and so on); loaded in OnEnable, saved in OnDisable.
		/// </summary>
		public DFTubeConfig appConfig = new DFTubeConfig ();
		/// <summary>
		/// Parameters of the shape being edited; OnGUI writes it and the geometry code reads it. It
		/// is replaced with a preset's data whenever the selected preset changes.
		/// </summary>
		public DFTubeData appData = new DFTubeData ();
		public DFTubePreset appPreset = new DFTubePreset ();
		/// <summary>
		/// GUI state kept between repaints: selected preset and its previous value (presetBak),
		/// foldout flags, play/preview/undo flags and the preview object's backed-up transform.
		/// </summary>
		public DFTubeStatus appStatus = new DFTubeStatus ();

		public Vector2 scrollPos = Vector2.zero;

		/// <summary>
		/// Shader looked up by name only if the cube primitive gives no material.
		/// </summary>
		private const string DEFAULT_SHADER = "Standard";
		private const float MIN_SIZE = 0.0f;
		/// <summary>
		/// Squared length threshold, about 1e-4 units of length; AddTriangle and AddTriangleN drop
		/// a triangle if any edge is shorter, and the same value goes to the collider builder.
		/// </summary>
		private const float MIN_SIZE_SQR = 9.999999e-09f;
		/// <summary>
		/// Grid step handed to LorvoNorUtil.RoundPrecision for every vertex and UV position.
		/// </summary>
		private const float MESH_DELTA = 0.000001f;

		/// <summary>
		/// Index i is bit i of the surface and collider masks: 0 outside wall, 1 inside wall, 2 and
		/// 3 section faces, 4 and 5 outer caps, 6 and 7 inside caps. colliderSubRootList and the
		/// have* arrays use the same indexing.
		/// </summary>
		public string[] SURFACE_NAMES = new string[]{"Outside","Inside","Section Left","Section Right","Bottom","Top","Inside Bottom","Inside Top"};
		public string[] UV_NAMES = new string[]{"Full","Simple 1","Simple 2"};

		/// <summary>
		/// Per-surface flags filled by CheckSurface from the two masks; haveSurface is true when
		/// either the mesh or the collider wants that surface, which decides whether its vertices
		/// are built at all.
		/// </summary>
		public bool[] haveMeshSurface = new bool[8];
		public bool[] haveColliderSurface = new bool[8];
		public bool[] haveSurface = new bool[8];

		/// <summary>
		/// Radians and sines/cosines derived from appData on every OnGUI and read by
		/// GetVertexPosition. The cosines start at 1 so that before the first repaint the
		/// directions mean 0 degrees.
		/// </summary>
		public float bendRad = 0.0f;
		public float bendDirectionRad = 0.0f;
		public float sinBendDirection = 0.0f;
		public float cosBendDirection = 1.0f;
		public float sinShiftDirection = 0.0f;
		public float cosShiftDirection = 1.0f;
		/// <summary>
		/// Shared mesh of the built-in cube primitive, captured in GetDefaultMaterial.
		/// </summary>
		public Mesh colliderMesh;

		/// <summary>
		/// The static names are set before the window is created so that the window title and the
		/// utility and preset classes all use the configured name.
		/// </summary>
		[MenuItem("GameObject/Create Other/TubeCreator")]
		private static void Open()
		{
			LorvoNorUtil.appName = DFTubeConfig.appName;
			DFTubePreset.appName = DFTubeConfig.appName;
			EditorWindow.GetWindow<DFTubeCreator>(appName);
		}

		public DFTubeCreator()
		{
			// Every undo or redo sets a flag that makes the next OnGUI rebuild the preview from
			// the restored appData.
			Undo.undoRedoPerformed += this.OnUndoRedo;
		}

		private void OnUndoRedo()
		{
			appStatus.isUndoRedo = true;
		}

		/// <summary>
		/// The order matters: the preset needs configPath before anything loads, the config must
		/// load to know presetPath, a failed preset load falls back to the default preset, and the
		/// name list is built last because it reads the preset list.
		/// </summary>
		private void OnEnable()
		{
			appPreset.configPath = appConfig.configPath;
			appConfig.Load ();
			GetDefaultMaterial ();
			if (!appPreset.Load (appConfig.presetPath)) {
				appPreset.SetDefaultPreset ();
			}
			MakeShapeNameList ();
		}

		/// <summary>
		/// Saves both files and removes the preview so no generated object is left in the scene
		/// when the window closes.
		/// </summary>
		private void OnDisable()
		{
			appConfig.Save ();
			appPreset.Save (appConfig.presetPath);
			DestroyPreviewObj ();
		}

		private GameObject previewObj = null;
		public Material previewMaterial = null;
		public Material defaultMaterial = null;

		/// <summary>
		/// A temporary cube is created only to read its default material and mesh, then destroyed
		/// immediately; a new Standard-shader material is used if the cube had none.
		/// </summary>
		private void GetDefaultMaterial()
		{
			var primitiveObj = GameObject.CreatePrimitive(PrimitiveType.Cube);
			defaultMaterial = primitiveObj.GetComponent<MeshRenderer>().sharedMaterial;
			colliderMesh = primitiveObj.GetComponent<MeshFilter>().sharedMesh;
			DestroyImmediate(primitiveObj);
			if (defaultMaterial == null) {
				defaultMaterial = new Material(Shader.Find(DEFAULT_SHADER));
			}
		}

		/// <summary>
		/// Builds the popup entries as all preset names followed by six fixed entries. OnGUI
		/// subtracts the preset count from the selected index to find a command: 0 and 3 are blank
		/// separators, 1 Rename, 2 Sort, 4 Create New File, 5 Open File. With 3 presets, picking
		/// "Sort..." at popup index 5 gives 5 - 3 = 2.
		/// </summary>
		public void MakeShapeNameList()
		{
			var dataNames = new string[]{string.Empty , "Rename..." , "Sort..." , string.Empty , "Create New File..." , "Open File..."};
			appStatus.presetNames = new string[appPreset.tubeDataList.Count + dataNames.Length];
			for (int i = 0; i < appPreset.tubeDataList.Count; i++) {
				appStatus.presetNames[i] = appPreset.tubeDataList[i].name;
			}
			for (int i = 0; i < dataNames.Length; i++) {
				appStatus.presetNames[appPreset.tubeDataList.Count + i] = dataNames[i];
			}
			appStatus.presetNamesContent = new GUIContent[appStatus.presetNames.Length];
			for (int i = 0; i < appStatus.presetNames.Length; i++) {
				appStatus.presetNamesContent[i] = new GUIContent(appStatus.presetNames[i]);
			}
		}

		/// <summary>
		/// Draws the window top to bottom; each section writes appData and raises isShapeChanged on
		/// a user edit, and the preview is rebuilt near the end only if something changed.
		/// presetBak is set from preset at the very end, so a difference at the top of the next
		/// repaint means the selection changed.
		/// </summary>
		void OnGUI()
		{
			// Entering play mode destroys the preview and turns previewing off once; leaving it
			// turns previewing back on and sets isEditStart so the rebuild check further down runs
			// once.
			if (EditorApplication.isPlayingOrWillChangePlaymode) {
				if (appStatus.isPlaying == false) {
					appStatus.isPlaying = true;
					DestroyPreviewObj ();
					appStatus.isPreview = false;
					appStatus.isEditStart = false;
				}
			} else {
				if (appStatus.isPlaying == true) {
					appStatus.isPlaying = false;
					appStatus.isPreview = true;
					appStatus.isEditStart = true;
				}
			}
			// Per-repaint flags. isPresetChanged makes every section copy the freshly loaded
			// values without recording undo; isColliderChanged makes the collider section resync
			// its division after the mesh division changes.
			var isPresetChanged = false;
			var isShapeChanged = false;
			var isColliderChanged = false;

			scrollPos = EditorGUILayout.BeginScrollView (scrollPos);
			EditorGUILayout.Space ();
			// The whole editing area is disabled while playing; the group closes just after the
			// Create button.
			EditorGUI.BeginDisabledGroup (appStatus.isPlaying);
			// Without a name list the popup has nothing to show, so a default preset is set up and
			// the list is rebuilt.
			if (appStatus.presetNames == null) {
				appPreset.SetDefaultPreset ();
				MakeShapeNameList ();
			}
			EditorGUILayout.BeginHorizontal ();
			EditorGUI.BeginChangeCheck ();
			var preset = EditorGUILayout.Popup (
				new GUIContent("Preset", appConfig.presetPath), 
				appStatus.preset , appStatus.presetNamesContent);
			if (EditorGUI.EndChangeCheck ()) {
				var index = preset - appPreset.tubeDataList.Count;
				// A negative index means a real preset was picked; the selection is recorded for
				// undo before it is stored.
				if (index < 0) {
					Undo.RecordObject (this, "Select Preset");
					appStatus.preset = preset;
				} else if (index >= 1) {
					// Any command entry first saves the current preset file so the dialogs and
					// file operations start from what is on disk. Blank separator entries leave
					// appStatus.preset unchanged, which discards the popup pick.
					appPreset.Save (appConfig.presetPath);
					// Rename and Sort open utility windows only when there is at least one preset;
					// mode 1 puts the preset window in rename mode, and the current name is passed
					// only when the index is in range.
					if (index == 1) {
						if (appPreset.tubeDataList.Count >= 1) {
							var presetWindow = ScriptableObject.CreateInstance<DFTubePresetWindow>();
							presetWindow.mode = 1;
							presetWindow.appWindow = this;
							presetWindow.presetName = (appStatus.presetNames.Length > appStatus.preset && appStatus.preset >= 0)
								? appStatus.presetNames[appStatus.preset]
								: string.Empty;
							presetWindow.ShowUtility ();
						}
					} else if (index == 2) {
						if (appPreset.tubeDataList.Count >= 1) {
							var sortWindow = ScriptableObject.CreateInstance<SortPresetWindow>();
							sortWindow.appWindow = this;
							sortWindow.initList = appPreset.tubeDataList.ToArray();
							sortWindow.ShowUtility ();
						}
					} else if (index == 4) {
						// The file dialog starts in the folder of the current preset file. Saving
						// over the configuration file is refused with a dialog.
						string path = appConfig.presetPath;
						string dir = string.Empty;
						if (path.Length > 0) {
							dir = Path.GetDirectoryName(path);
						}
						string src = EditorUtility.SaveFilePanel("Create New File", dir, string.Empty , appConfig.presetExtension);
						if (!string.IsNullOrEmpty(src)) {
							path = LorvoNorUtil.GetRelativePath(src);
							if (path.CompareTo (appConfig.configPath) == 0) {
								EditorUtility.DisplayDialog(appName, "This is a configuration file:\n'" + path + "'" , "OK");
							} else {
								var newPreset = new DFTubePreset ();
								if (newPreset.Save (path)) {
									appPreset = newPreset;
									appConfig.presetPath = path;
									// preset and presetBak are both set to 0, so the switch check
									// below sees no change and the current shape stays in appData.
									appStatus.preset = 0;
									appStatus.presetBak = 0;
									MakeShapeNameList ();
									appStatus.isPresetChanged = false;
								}
							}
						}
					} else if (index == 5) {
						string path = appConfig.presetPath;
						string dir = string.Empty;
						if (path.Length > 0) {
							dir = Path.GetDirectoryName(path);
						}
						var src = EditorUtility.OpenFilePanel("Open File", dir, appConfig.presetExtension);
						if (src.Length > 0) {
							path = LorvoNorUtil.GetRelativePath(src);
							if (appPreset.Load (path)) {
								appConfig.presetPath = path;
								MakeShapeNameList ();
								appStatus.preset = 0;
								// -2 cannot equal any valid index, so the next check treats this
								// as a switch and applies preset 0 from the newly opened file; it
								// is not -1, so the preview is not repositioned.
								appStatus.presetBak = -2;
								appStatus.isPresetChanged = false;
							}
						}
					}
				}
			}
			// "+" is disabled once the list reaches maxPresetCount; it opens the preset window in
			// its default mode, seeded with the current preset's name.
			EditorGUI.BeginDisabledGroup (appPreset.tubeDataList.Count >= appConfig.maxPresetCount);
			if (GUILayout.Button ("+", EditorStyles.miniButtonLeft, GUILayout.Width (25))) {
				var presetWindow = ScriptableObject.CreateInstance<DFTubePresetWindow>();
				presetWindow.appWindow = this;
				presetWindow.presetName = (appStatus.presetNames.Length > appStatus.preset && appStatus.preset >= 0)
					? appStatus.presetNames[appStatus.preset]
						: string.Empty;
				presetWindow.ShowUtility ();
			}
			EditorGUI.EndDisabledGroup ();
			// "-" is disabled on an empty list. After confirmation it deletes the selected preset,
			// moves the selection one up unless it is already 0, saves the file and sets presetBak
			// to -2 so the new selection is reloaded into appData.
			EditorGUI.BeginDisabledGroup (appPreset.tubeDataList.Count <= 0);
			if (GUILayout.Button ("-", EditorStyles.miniButtonRight, GUILayout.Width (25))) {
				bool result = EditorUtility.DisplayDialog(appName, "Are you sure you want to delete '" + appStatus.presetNames[appStatus.preset] + "' ?" , "OK", "Cancel");
				if (result) {
					Undo.RecordObject(this, "Delete Preset");
					appPreset.tubeDataList.RemoveAt (appStatus.preset);
					MakeShapeNameList ();
					if (appStatus.preset > 0) {
						appStatus.preset--;
					}
					if (appPreset.Save (appConfig.presetPath)) {
						appStatus.isPresetChanged = true;
					}
					appStatus.presetBak = -2;
				}
			}
			EditorGUI.EndDisabledGroup();
			EditorGUILayout.EndHorizontal();
			// A selection that differs from last repaint's value counts as both a preset change
			// and a shape change, so the rebuild below runs.
			if (appStatus.preset != appStatus.presetBak) {
				isPresetChanged = true;
				isShapeChanged = true;
			}
			EditorGUI.BeginChangeCheck ();
			var surface = EditorGUILayout.MaskField ("Surface" , appData.surface , SURFACE_NAMES);
			// Each section follows the same pattern: on a user edit it records undo, marks the
			// shape changed and writes the controls into appData; on a preset switch it writes
			// without undo. The surface mask written here is replaced by the reload just below.
			if (EditorGUI.EndChangeCheck () || isPresetChanged) {
				if (!isPresetChanged) {
					isShapeChanged = true;
					Undo.RecordObject (this, "Surface");
				}
				appData.surface = surface;
			}
			// The reload happens only outside play mode: appData is reset, the old preview
			// removed, and the selected preset's data taken in when the index is in range.
			if (!EditorApplication.isPlaying) {
				if (isPresetChanged) {
					appData.Reset ();
					DestroyPreviewObj ();
					if (appPreset.tubeDataList.Count > appStatus.preset && appStatus.preset >= 0) {
						appData = appPreset.tubeDataList[appStatus.preset].Get();
					}
				}
			}

			// A division change also sets isColliderChanged, so a collider using the mesh division
			// copies the new values in the collider section.
			appStatus.foldoutDivision = EditorGUILayout.Foldout (appStatus.foldoutDivision , "Division");
			if (appStatus.foldoutDivision) {
				EditorGUI.indentLevel++;
				EditorGUI.BeginChangeCheck ();
				var divisionHeight = EditorGUILayout.IntSlider ("Height", appData.divisionHeight, 1, appConfig.maxDivisionHeight);
				var divisionSide = EditorGUILayout.IntSlider ("Side", appData.divisionSide, 1, appConfig.maxDivisionSide);
				// The popup index r becomes an oversampling factor of 1 << r in CalcAdjHeight and
				// CalcAdjSide; index 2 ("4x") samples four points per final interval before
				// thinning.
				var heightResolution = EditorGUILayout.Popup ("Height Resolution" , appData.heightResolution , new string[]{ "1x" , "2x" , "4x" , "8x" });
				var sideResolution = EditorGUILayout.Popup ("Side Resolution" , appData.sideResolution , new string[]{ "1x" , "2x" , "4x" , "8x" });
				if (EditorGUI.EndChangeCheck () || isPresetChanged) {
					if (!isPresetChanged) {
						isShapeChanged = true;
						Undo.RecordObject (this, "Division");
					}
					appData.divisionHeight = divisionHeight;
					appData.divisionSide = divisionSide;
					appData.heightResolution = heightResolution;
					appData.sideResolution = sideResolution;
					isColliderChanged = true;
				}
				EditorGUI.indentLevel--;
			}

			// All shape controls share one change check. The bend, twist, shift and gear values
			// start as the current data, so a closed sub-foldout writes its values back unchanged.
			appStatus.foldoutShape = EditorGUILayout.Foldout (appStatus.foldoutShape , "Shape");
			if (appStatus.foldoutShape) {
				EditorGUI.BeginChangeCheck ();

				EditorGUI.indentLevel++;
				var height = EditorGUILayout.FloatField ("Height" , appData.height);
				EditorGUILayout.BeginHorizontal ();
				var radius = EditorGUILayout.FloatField ("Radius" , appData.radius);
				EditorGUI.indentLevel--;
				var outsideCurve = EditorGUILayout.CurveField (appData.outsideCurve , Color.green , new Rect (0, 0, 1, 1), GUILayout.Width (50));
				EditorGUI.indentLevel++;
				EditorGUILayout.EndHorizontal ();

				// tempMin and tempMax are the slider's own copies, so the write-back can tell
				// whether the slider or one of the two number fields moved.
				var insideHeightMin = appData.insideHeightMin;
				var insideHeightMax = appData.insideHeightMax;
				var tempMin = appData.insideHeightMin;
				var tempMax = appData.insideHeightMax;
				EditorGUILayout.BeginHorizontal ();
				EditorGUILayout.PrefixLabel ("Inside Height");
				EditorGUI.indentLevel--;
				insideHeightMin = EditorGUILayout.FloatField (insideHeightMin , GUILayout.Width (50));
				EditorGUILayout.MinMaxSlider (ref tempMin , ref tempMax , 0 , 1);
				insideHeightMax = EditorGUILayout.FloatField (insideHeightMax , GUILayout.Width (50));
				EditorGUI.indentLevel++;
				EditorGUILayout.EndHorizontal ();
				EditorGUILayout.BeginHorizontal ();
				EditorGUILayout.PrefixLabel ("Inside Radius");
				EditorGUI.indentLevel--;
				var useThickness = EditorGUILayout.ToggleLeft ("Use Thickness" , appData.useThickness , GUILayout.Width (100));
				GUILayout.FlexibleSpace ();
				// With thickness on, the inside curve is derived from the outside curve, so its
				// field is disabled; the thickness slider is disabled in the opposite case.
				EditorGUI.BeginDisabledGroup (appData.useThickness);
				var insideCurve = EditorGUILayout.CurveField (appData.insideCurve , Color.green , new Rect (0, 0, 1, 1), GUILayout.Width (50));
				EditorGUI.EndDisabledGroup ();
				EditorGUI.indentLevel++;
				EditorGUILayout.EndHorizontal ();
				EditorGUI.BeginDisabledGroup (!appData.useThickness);
				var thickness = EditorGUILayout.Slider ("Thickness" , appData.thickness , 0 , 1);
				EditorGUI.EndDisabledGroup ();

				var angle = EditorGUILayout.Slider ("Angle" , appData.angle , 0 , 360);

				var bendAngle = appData.bendAngle;
				var bendDirection = appData.bendDirection;
				appStatus.foldoutBend = EditorGUILayout.Foldout (appStatus.foldoutBend , "Bend");
				if (appStatus.foldoutBend) {
					EditorGUI.indentLevel++;
					EditorGUILayout.BeginHorizontal ();
					bendAngle = EditorGUILayout.FloatField ("Angle" , appData.bendAngle);
					EditorGUILayout.EndHorizontal ();
					bendDirection = EditorGUILayout.Slider ("Direction" , appData.bendDirection , 0 , 360);
					EditorGUI.indentLevel--;
				}

				var twistAngle = appData.twistAngle;
				appStatus.foldoutTwist = EditorGUILayout.Foldout (appStatus.foldoutTwist , "Twist");
				if (appStatus.foldoutTwist) {
					EditorGUI.indentLevel++;
					twistAngle = EditorGUILayout.FloatField ("Angle" , appData.twistAngle);
					EditorGUI.indentLevel--;
				}

				var shiftMagnitude = appData.shiftMagnitude;
				var shiftCurve = appData.shiftCurve;
				var shiftDirection = appData.shiftDirection;
				appStatus.foldoutShift = EditorGUILayout.Foldout (appStatus.foldoutShift , "Shift");
				if (appStatus.foldoutShift) {
					EditorGUI.indentLevel++;
					EditorGUILayout.BeginHorizontal ();
					shiftMagnitude = EditorGUILayout.FloatField ("Magnitude" , appData.shiftMagnitude);
					EditorGUI.indentLevel -= 2;
					shiftCurve = EditorGUILayout.CurveField (appData.shiftCurve , Color.green , new Rect (0, 0, 1, 1), GUILayout.Width (50));
					EditorGUI.indentLevel += 2;
					EditorGUILayout.EndHorizontal ();
					shiftDirection = EditorGUILayout.Slider ("Direction" , appData.shiftDirection , 0 , 360);
					EditorGUI.indentLevel--;
				}

				var gearSurface = appData.gearSurface;
				var gearTeeth = appData.gearTeeth;
				var gearCurve = appData.gearCurve;
				appStatus.foldoutGear = EditorGUILayout.Foldout (appStatus.foldoutGear , "Gear");
				if (appStatus.foldoutGear) {
					EditorGUI.indentLevel++;
					gearSurface = EditorGUILayout.MaskField ("Surface" , appData.gearSurface , new string[]{ "Outside" , "Inside"});
					EditorGUILayout.BeginHorizontal ();
					gearTeeth = EditorGUILayout.IntField ("Teeth" , appData.gearTeeth);
					EditorGUI.indentLevel -= 2;
					gearCurve = EditorGUILayout.CurveField (string.Empty , appData.gearCurve , Color.green , new Rect (0, 0, 1, 1), GUILayout.Width (50));
					EditorGUI.indentLevel += 2;
					EditorGUILayout.EndHorizontal ();
					EditorGUI.indentLevel--;
				}

				EditorGUILayout.BeginHorizontal ();
				EditorGUILayout.PrefixLabel ("Rotation");
				EditorGUI.indentLevel--;
				var rotation = EditorGUILayout.Vector3Field (string.Empty , appData.rotation ,
					GUILayout.Height (EditorGUIUtility.singleLineHeight));
				EditorGUI.indentLevel++;
				EditorGUILayout.EndHorizontal ();

				EditorGUILayout.BeginHorizontal ();
				EditorGUILayout.PrefixLabel ("Scale");
				EditorGUI.indentLevel--;
				var scale = EditorGUILayout.Vector3Field (string.Empty , appData.scale ,
					GUILayout.Height (EditorGUIUtility.singleLineHeight));
				EditorGUI.indentLevel++;
				EditorGUILayout.EndHorizontal ();
				EditorGUI.indentLevel--;

				if (EditorGUI.EndChangeCheck () || isPresetChanged) {
					if (!isPresetChanged) {
						isShapeChanged = true;
						Undo.RecordObject (this, "Shape");
					}
					// Height and radius are clamped to zero or more; CreateMesh returns an empty
					// mesh when either is zero.
					if (height < 0) {
						height = 0;
					}
					appData.height = height;
					if (radius < 0) {
						radius = 0;
					}
					appData.radius = radius;
					appData.outsideCurve = outsideCurve;
					// If the slider moved it wins. Otherwise the typed values are clamped to 0..1,
					// and if they cross, the field just edited is pulled to the other. Example:
					// min 0.2, max 0.8, typing 0.9 into min gives min 0.8.
					if (appData.insideHeightMin != tempMin || appData.insideHeightMax != tempMax) {
						insideHeightMin = tempMin;
						insideHeightMax = tempMax;
					} else {
						if (insideHeightMin < 0) {
							insideHeightMin = 0;
						} else if (insideHeightMin > 1) {
							insideHeightMin = 1;
						}
						if (insideHeightMax < 0) {
							insideHeightMax = 0;
						} else if (insideHeightMax > 1) {
							insideHeightMax = 1;
						}
						if (insideHeightMin > insideHeightMax) {
							if (appData.insideHeightMin != insideHeightMin) {
								insideHeightMin = insideHeightMax;
							} else if (appData.insideHeightMax != insideHeightMax) {
								insideHeightMax = insideHeightMin;
							}
						}
					}
					appData.insideHeightMin = insideHeightMin;
					appData.insideHeightMax = insideHeightMax;
					appData.insideCurve = insideCurve;
					appData.useThickness = useThickness;
					appData.thickness = thickness;
					appData.angle = angle;

					appData.bendAngle = bendAngle;
					appData.bendDirection = bendDirection;

					appData.twistAngle = twistAngle;
					appData.shiftMagnitude = shiftMagnitude;
					appData.shiftDirection = shiftDirection;
					appData.shiftCurve = shiftCurve;

					appData.gearSurface = gearSurface;
					// At least one gear tooth, since EvaluateGearCurve multiplies by the count and
					// CalcAdjSide divides by it.
					if (gearTeeth < 1) {
						gearTeeth = 1;
					}
					appData.gearTeeth = gearTeeth;
					appData.gearCurve = gearCurve;

					appData.rotation = rotation;
					appData.scale = scale;
				}
			}
			// The inside curve, bend and shift are taken from the data every repaint, so a preset
			// chosen with the Shape foldout closed still gets them. With thickness on, the inside
			// curve is the outside curve moved by thickness.
			if (appData.useThickness == true) {
				LorvoNorUtil.CopyCurve(appData.insideCurve , appData.outsideCurve);
				LorvoNorUtil.ShiftCurveValue(appData.insideCurve , appData.thickness);
			}
			// bendRad stays 0 for no bend; GetVertexPosition divides the height by it only when
			// bendAngle is nonzero.
			bendRad = appData.bendAngle * Mathf.Deg2Rad;
			bendDirectionRad = Mathf.Deg2Rad * appData.bendDirection;
			sinBendDirection = Mathf.Sin (bendDirectionRad);
			cosBendDirection = Mathf.Cos (bendDirectionRad);
			var shiftDirectionRad = Mathf.Deg2Rad * appData.shiftDirection;
			sinShiftDirection = Mathf.Sin(shiftDirectionRad);
			cosShiftDirection = Mathf.Cos(shiftDirectionRad);

			// On a preset switch the material is reloaded from its stored asset path; an empty
			// path leaves it null, and SetPreviewObjParams then uses the default material.
			if (isPresetChanged) {
				if (appData.materialPath != null && appData.materialPath.Length > 0) {
					material = (Material)AssetDatabase.LoadAssetAtPath (appData.materialPath , typeof(Material));
				} else {
					material = null;
				}
			}
			appStatus.foldoutUV = EditorGUILayout.Foldout (appStatus.foldoutUV , "UV");
			if (appStatus.foldoutUV) {
				EditorGUI.indentLevel++;
				EditorGUI.BeginChangeCheck ();
				var uvSet = EditorGUILayout.Popup ("UV Set" , appData.uvSet ,
					UV_NAMES);
				Material m = (Material)EditorGUILayout.ObjectField("Material" , material , typeof(Material) , true);
				if (EditorGUI.EndChangeCheck () || isPresetChanged) {
					if (!isPresetChanged) {
						isShapeChanged = true;
						Undo.RecordObject (this, "UV");
					}
					appData.uvSet = uvSet;
					// Only a changed material updates the stored path, so a preset's path is not
					// rewritten on every repaint.
					if (material != m) {
						material = m;
						if (material != null) {
							appData.materialPath = AssetDatabase.GetAssetPath(material);
						} else {
							appData.materialPath = string.Empty;
						}
					}
				}
				EditorGUI.indentLevel--;
			}

			// Same path scheme as the render material, for the physic material given to each
			// collider.
			if (isPresetChanged) {
				if (appData.physicMaterialPath.Length > 0) {  
					physicMaterial = (PhysicMaterial)AssetDatabase.LoadAssetAtPath (appData.physicMaterialPath , typeof(PhysicMaterial));
				} else {
					physicMaterial = null;
				}
			}
			appStatus.foldoutCollider = EditorGUILayout.Foldout (appStatus.foldoutCollider , "Collider");
			if (appStatus.foldoutCollider) {
				EditorGUI.indentLevel++;
				EditorGUI.BeginChangeCheck ();
				var colliderSurface = EditorGUILayout.MaskField ("Surface" , appData.colliderSurface , SURFACE_NAMES);

				var colliderUseMeshDivision = appData.colliderUseMeshDivision;
				var colliderDivisionHeight = appData.colliderDivisionHeight;
				var colliderDivisionSide = appData.colliderDivisionSide;
				var colliderHeightResolution = appData.colliderHeightResolution;
				var colliderSideResolution = appData.colliderSideResolution;
				appStatus.foldoutColliderDivision = EditorGUILayout.Foldout (appStatus.foldoutColliderDivision , "Division");
				if (appStatus.foldoutColliderDivision) {
					EditorGUI.indentLevel++;
					colliderUseMeshDivision = EditorGUILayout.Toggle ("Use Mesh Division" , appData.colliderUseMeshDivision);
					EditorGUI.BeginDisabledGroup (colliderUseMeshDivision);
					colliderDivisionHeight = EditorGUILayout.IntSlider ("Height", appData.colliderDivisionHeight, 1, appConfig.maxDivisionHeight);
					colliderDivisionSide = EditorGUILayout.IntSlider ("Side", appData.colliderDivisionSide, 1, appConfig.maxDivisionSide);
					colliderHeightResolution = EditorGUILayout.Popup ("Height Resolution" , appData.colliderHeightResolution , new string[]{ "1x" , "2x" , "4x" , "8x" });
					colliderSideResolution = EditorGUILayout.Popup ("Side Resolution" , appData.colliderSideResolution , new string[]{ "1x" , "2x" , "4x" , "8x" });
					EditorGUI.EndDisabledGroup ();
					EditorGUI.indentLevel--;
				}

				var colliderSize = EditorGUILayout.Popup ("Size" , appData.colliderSize , new string[]{ "Large" , "Medium" , "Small" });
				var colliderThickness = EditorGUILayout.FloatField ("Thickness" , appData.colliderThickness);
				PhysicMaterial pm = (PhysicMaterial)EditorGUILayout.ObjectField("PhysicMaterial" , physicMaterial , typeof(PhysicMaterial) , true);
				// isColliderChanged also enters this block, without undo and without marking a
				// shape change, so the collider division follows the mesh division in the same
				// repaint.
				if (EditorGUI.EndChangeCheck () || isPresetChanged || isColliderChanged) {
					if (!isPresetChanged && !isColliderChanged) {
						isShapeChanged = true;
						Undo.RecordObject (this, "Collider");
					}
					appData.colliderSurface = colliderSurface;
					appData.colliderSize = colliderSize;
					if (colliderThickness < 0.0f) {
						colliderThickness = 0.0f;                    
					}
					appData.colliderThickness = colliderThickness;
					appData.colliderUseMeshDivision = colliderUseMeshDivision;
					// With "Use Mesh Division" the collider copies the mesh's four division
					// values. CreateMesh compares these to decide whether colliders can share the
					// mesh pass.
					if (colliderUseMeshDivision == true) {
						appData.colliderDivisionHeight = appData.divisionHeight;
						appData.colliderDivisionSide = appData.divisionSide;
						appData.colliderHeightResolution = appData.heightResolution;
						appData.colliderSideResolution = appData.sideResolution;
					} else {
						appData.colliderDivisionHeight = colliderDivisionHeight; 
						appData.colliderDivisionSide = colliderDivisionSide; 
						appData.colliderHeightResolution = colliderHeightResolution; 
						appData.colliderSideResolution = colliderSideResolution; 
					}
					if (physicMaterial != pm) {
						physicMaterial = pm;
						if (physicMaterial != null) {
							appData.physicMaterialPath = AssetDatabase.GetAssetPath(physicMaterial);
						} else {
							appData.physicMaterialPath = string.Empty;
						}
					}
				}
				EditorGUI.indentLevel--;
			}

			EditorGUILayout.EndScrollView ();
			// Rebuilds the preview, which also selects it, and frames the selection in the last
			// active scene view.
			if (GUILayout.Button ("Select")) {
				CreatePreview ();
				if (SceneView.lastActiveSceneView != null) {
					SceneView.lastActiveSceneView.FrameSelected ();
				}
			}
			// Rebuilds after any change, after leaving play mode, or after undo/redo, then clears
			// the one-shot flags.
			if (!EditorApplication.isPlaying) {
				if (isShapeChanged || appStatus.isEditStart || appStatus.isUndoRedo) {
					appStatus.isEditStart = false;
					appStatus.isUndoRedo = false;
					CreatePreview ();
				}
			}
			// Creates the prefab folder if needed, rebuilds a fresh preview and saves it under a
			// unique name; the new prefab is selected and the preview removed. An empty file name
			// leaves the preview in place.
			if (GUILayout.Button ("Create")) {
				if (LorvoNorUtil.CheckAndCreateFolder (appConfig.prefabFolder)) {
					CreatePreview ();
					var fileName = LorvoNorUtil.MakeUniqueFileName (previewObj , appConfig.prefabFolder , "prefab" , appConfig.maxPrefabCount);
					if (fileName.Length > 0) {
						var obj = LorvoNorUtil.CreatePrefab (previewObj, fileName);
						Selection.activeObject = obj;
						DestroyPreviewObj ();
					}
				}
			}
			EditorGUI.EndDisabledGroup ();
			if (previewObj != null) {
				var mesh = previewObj.GetComponent<MeshFilter> ().sharedMesh;
				var vc = mesh.vertexCount;
				var tc = mesh.triangles.Length;
				EditorGUILayout.LabelField (vc + " vertices, " + tc + " triangles, " + colliderList.Count + " colliders");
			} else {
				EditorGUILayout.LabelField (string.Empty);
			}
			// Stored last, so the next repaint can detect a selection change made during this one.
			appStatus.presetBak = appStatus.preset;
		}

		/// <summary>
		/// The old preview is destroyed first, which saves its transform. CreateMesh runs before
		/// AdjustPreviewPos because it sets meshCenterY; the collider root made inside CreateMesh
		/// is attached in SetPreviewObjParams. When previewing is off or play mode is on,
		/// previewObj stays null.
		/// </summary>
		private void CreatePreview()
		{
			DestroyPreviewObj ();
			if (appStatus.isPreview) {
				if (!appStatus.isPlaying) {
					Mesh mesh = CreateMesh ();
					if (appStatus.presetBak == -1) {
						AdjustPreviewPos ();
					}
					previewObj = CreateGameObject (mesh);
					SetPreviewObjParams (previewObj);
					if (previewObj != null) {
						Selection.activeObject = previewObj;
					}
				}
			}
		}

		/// <summary>
		/// Places the preview 4 units in front of the scene camera at the viewport centre, lowered
		/// by meshCenterY * 0.2 in viewport units; meshCenterY 1 gives viewport y 0.3.
		/// </summary>
		private void AdjustPreviewPos()
		{
			if (SceneView.lastActiveSceneView != null && appStatus.presetBak == -1) {
				var camera = SceneView.lastActiveSceneView.camera;
				appStatus.previewPos = camera.ViewportToWorldPoint (new Vector3 (0.5f, 0.5f - (meshCenterY * 0.2f), 4));
			}
		}

		/// <summary>
		/// Restores the backed-up transform so a rebuilt preview keeps the user's moves. The
		/// collider root is placed at the same position, parented under the preview and given unit
		/// scale.
		/// </summary>
		private void SetPreviewObjParams(GameObject obj)
		{
			if (obj != null) {
				obj.transform.localPosition = appStatus.previewPos;
				obj.transform.localRotation = appStatus.previewRot;
				obj.transform.localScale = appStatus.previewScale;
				if (colliderRoot != null) {
					colliderRoot.transform.localPosition = appStatus.previewPos;
					colliderRoot.transform.parent = obj.transform;
					colliderRoot.transform.localScale = new Vector3 (1, 1, 1);
					colliderRoot.transform.localRotation = new Quaternion (0, 0, 0, 0);
				}
				// A non-null chosen material wins; otherwise the default material is fetched again
				// if it has been lost.
				var renderer = obj.GetComponent<MeshRenderer> ();
				if (renderer == null) {
					renderer = obj.AddComponent<MeshRenderer> ();
				}
				if (material != null) {
					renderer.sharedMaterial = material;
				} else {
					if (defaultMaterial == null) {
						GetDefaultMaterial ();
					}
					renderer.sharedMaterial = defaultMaterial;
				}
			}
		}

		/// <summary>
		/// Called only from DestroyPreviewObj, while previewObj still exists, so that the next
		/// preview can take over its transform.
		/// </summary>
		private void BackupPreview()
		{
			appStatus.previewPos = previewObj.transform.localPosition;
			appStatus.previewRot = previewObj.transform.localRotation;
			appStatus.previewScale = previewObj.transform.localScale;
			var renderer = previewObj.GetComponent<MeshRenderer> ();
			if (renderer != null) {
				previewMaterial = renderer.sharedMaterial;
			}
		}

		/// <summary>
		/// The collider root is a child of the preview by now, so DestroyImmediate removes it along
		/// with the preview.
		/// </summary>
		private void DestroyPreviewObj()
		{
			if (previewObj != null) {
				BackupPreview ();
				DestroyImmediate (previewObj);
				previewObj = null;
			}
		}

		private GameObject CreateGameObject(Mesh mesh)
		{			
			// The mesh gets the configured mesh name; the material here is replaced by
			// SetPreviewObjParams.
			GameObject obj = new GameObject ();
			obj.name = appConfig.objectName;
			obj.AddComponent<MeshFilter> ();
			obj.AddComponent<MeshRenderer> ();
			obj.GetComponent<MeshFilter> ().sharedMesh = mesh;
			obj.GetComponent<MeshFilter> ().sharedMesh.name = appConfig.meshName;
			obj.GetComponent<MeshRenderer> ().sharedMaterial = defaultMaterial;
			return obj;
		}

		/// <summary>
		/// Cosine and sine of each column's angle, one entry per value in adjSideOutList and
		/// adjSideInList, filled by CalcAdjSide.
		/// </summary>
		public float[] cosOutAngle = null;
		public float[] sinOutAngle = null;
		public float[] cosInAngle = null;
		public float[] sinInAngle = null;
		/// <summary>
		/// Midpoint of the last built mesh's Y extent, set by CreateMeshObject and read by
		/// AdjustPreviewPos.
		/// </summary>
		public float meshCenterY = 0.0f;

		/// <summary>
		/// Division values for the pass in progress, copied from the mesh or collider settings by
		/// CreateMesh; CalcAdjSide may raise adjDivisionSide so that every gear tooth has the same
		/// columns.
		/// </summary>
		public int adjDivisionHeight = 0;
		public int adjDivisionSide = 0;
		public int adjHeightResolution = 0;
		public int adjSideResolution = 0;

		/// <summary>
		/// Fills the sorted row heights (fractions of 0..1): adjHeightOutList for the outside wall,
		/// adjHeightInList for the inside wall, and their union adjHeightInOutList for the section
		/// faces. Each list has adjDivisionHeight + 1 entries, from 0 to 1. At resolution 0 or one
		/// division the rows are evenly spaced; otherwise rows are sampled densely and thinned to
		/// keep rows where the profile bends most.
		/// </summary>
		private void CalcAdjHeight()
		{
			adjHeightOutList.Clear ();
			adjHeightInList.Clear ();
			adjHeightInOutList.Clear ();
			if (adjHeightResolution == 0 || adjDivisionHeight <= 1) {
				for (int i = 0; i < adjDivisionHeight + 1; i++) {
					adjHeightOutList.Add ((float)i / adjDivisionHeight);
				}
				adjHeightInList = new List<float> (adjHeightOutList);
			} else {
				var useEvaluate = adjHeightResolution;
				var useMagnitudeMax = true;
				var magnitudeMax = 1.0f;
				// The gear extreme farthest from 1 over the side samples; values 0.8..1.3 give 1.3
				// because 0.3 > 0.2.
				if (appData.gearSurface != 0) {
					var outer = 1.0f;
					var inner = 1.0f;
					for (int j = 0; j < adjDivisionSide + 1; j++) {
						var t = EvaluateGearCurve ((float)j / adjDivisionSide);
						if (t > outer) {
							outer = t;
						}
						if (t < inner) {
							inner = t;
						}
					}
					if (outer - 1.0f > 1.0f - inner) {
						magnitudeMax = outer;
					} else {
						magnitudeMax = inner;
					}
				}
				// Dense start: divisionHeight * 2^resolution + 1 evenly spaced samples;
				// divisionHeight 4 at resolution 1 gives 9 samples, 0.125 apart, later cut to 5.
				var max = adjDivisionHeight * (1 << useEvaluate) + 1;
				// Pass 0 thins against the outside curve and pass 1 against the inside curve, so
				// the two walls can end up with different rows.
				for (int encloseType = 0; encloseType <= 1; encloseType++) {
					var list = new List<float>();
					for (int j = 0; j < max; j++) {
						list.Add ((float)j / (max - 1));
					}
					List<float> values = new List<float>();
					List<float> shifts = new List<float>();
					List<int> intList = new List<int>();

					var outsideRange = 0.0f;
					var shiftRange = 0.0f;
					var bendRange = 0.0f;
					var gearRange = 0.0f;

					// Each round scores interior samples and removes the lowest scorers; the first
					// and last samples get no score, so 0 and 1 always remain.
					while (list.Count > (adjDivisionHeight + 1)) {
						intList.Clear ();
						intList.Add (0);
						values.Clear ();
						shifts.Clear ();
						for (int j = 0; j < list.Count; j++) {
							if (useMagnitudeMax) {
								if (encloseType == 0) {
									values.Add (EvaluateCurve (list [j]));
								} else {
									values.Add (EvaluateInsideCurve (list [j]));
								}
							} else {
								values.Add (EvaluateCurve (list [j]) + EvaluateInsideCurve (list [j]));
							}
							shifts.Add (appData.shiftCurve.Evaluate (list [j]) * appData.shiftMagnitude / 100.0f);
						}
						// A point's score is how far its value lies from the straight line between
						// its neighbours, weighted by the gaps on each side. A point with a low
						// score can be removed with little change in shape.
						for (int j = 1; j < list.Count - 1; j++) {
							var yz1 = list [j] - list [j - 1];
							var yz2 = list [j + 1] - list [j];
							var p = yz1 + yz2;

							// Outside curve term, times 100. The shift term below is also divided
							// by the radius, so a shift is judged relative to the tube's size.
							outsideRange = Mathf.Abs ((((values [j - 1] * yz2) + (values [j + 1] * yz1)) / p - values [j]) * 100.0f);
							if (appData.shiftMagnitude != 0) {
								shiftRange = Mathf.Abs ((((shifts [j - 1] * yz2) + (shifts [j + 1] * yz1)) / p - shifts [j]) / appData.radius * 100.0f);
							}
							if (bendRad != 0) {
								// The bend term grows with the span p between neighbours, so on a
								// bent tube rows in already thinned stretches are harder to
								// remove.
								bendRange = Mathf.Abs (p * appData.bendAngle);
							}
							if (appData.gearSurface != 0) {
								gearRange = Mathf.Abs ((((EvaluateGearMagnitude(magnitudeMax, list[j - 1]) * yz2) +
									(EvaluateGearMagnitude(magnitudeMax, list[j + 1]) * yz1)) / p - EvaluateGearMagnitude(magnitudeMax, list[j])) * 100.0f);
							}
							// Terms are summed and rounded to an integer so that nearly equal
							// scores count as ties.
							var value = Mathf.RoundToInt ((outsideRange + shiftRange + bendRange + gearRange) * 100.0f);
							intList.Add (value);
						}
						// intList[0] is a placeholder, so intList[j] scores list[j]; the minimum
						// is searched from index 1.
						var min = intList [1];
						for (int j = 1; j < intList.Count; j++) {
							if (intList [j] < min) {
								min = intList [j];
							}
						}
						// Scanning from the top down, every other sample with the minimum score is
						// removed (first, third, ...), so two neighbours are not removed in the
						// same round; removing from the top leaves the lower indices valid.
						var c = 1;
						for (int j = intList.Count - 1; j >= 1; j--) {
							if (intList [j] == min) {
								if (c == 1) {
									list.RemoveAt (j);
									if (list.Count <= (adjDivisionHeight + 1)) {
										break;
									}
								}
								c ^= 1;
							}
						}
					}
					if (useMagnitudeMax) {
						if (encloseType == 0) {
							adjHeightOutList = new List<float> (list);
						} else {
							adjHeightInList = new List<float> (list);
						}
					} else {
						adjHeightOutList = new List<float> (list);
						adjHeightInList = new List<float> (list);
					}
				}
			}
			// Inside rows outside the inside-height range collapse onto its limits, so the inside
			// wall spans only that band, and several rows can share one height.
			if (appData.insideHeightMin != 0 || appData.insideHeightMax != 1) {
				for (int i = 0; i < adjHeightInList.Count; i++) {
					if (adjHeightInList [i] < appData.insideHeightMin) {
						adjHeightInList [i] = appData.insideHeightMin;
					}
					if (adjHeightInList [i] > appData.insideHeightMax) {
						adjHeightInList [i] = appData.insideHeightMax;
					}
				}
			}
			// The union holds each distinct height from both lists plus the inside limits.
			// Equality is exact float comparison.
			adjHeightInOutList = new List<float> (adjHeightOutList);
			for (int i = 0; i < adjHeightInList.Count; i++) {
				if (!adjHeightInOutList.Contains (adjHeightInList [i])) {
					adjHeightInOutList.Add (adjHeightInList [i]);
				}
			}
			if (appData.insideHeightMin != 0 && !adjHeightInOutList.Contains(appData.insideHeightMin)) {
				adjHeightInOutList.Add (appData.insideHeightMin);
			}
			if (appData.insideHeightMax != 1 && !adjHeightInOutList.Contains(appData.insideHeightMax)) {
				adjHeightInOutList.Add (appData.insideHeightMax);
			}
			// When section faces exist, a row 1e-7 inside each limit is added. At the limit itself
			// the section's inner radius is set to 0, so these two nearly coincident rows form the
			// step where the inside wall begins.
			if (appData.angle != 360.0f) {
				if (appData.insideHeightMin != 0) {
					adjHeightInOutList.Add (appData.insideHeightMin + 1e-07f);
				}
				if (appData.insideHeightMax != 1) {
					adjHeightInOutList.Add (appData.insideHeightMax - 1e-07f);
				}
			}
			adjHeightInOutList.Sort ();
		}

		public List<float> adjHeightOutList = new List<float> ();
		public List<float> adjHeightInList = new List<float> ();
		public List<float> adjHeightInOutList = new List<float> ();

		/// <summary>
		/// Fills the column angle fractions (0..1) and gear factors for the outside and inside
		/// walls, then the trig tables. Evenly spaced columns are used unless there is a gear with
		/// resolution above 0 and at least two columns per tooth. Otherwise one tooth is sampled,
		/// thinned and repeated, and the geared walls take those columns. Both walls always end
		/// with the same column count.
		/// </summary>
		private void CalcAdjSide()
		{
			adjSideOutList.Clear ();
			adjSideInList.Clear ();
			gearOutList.Clear ();
			gearInList.Clear ();
			if (adjSideResolution == 0 || adjDivisionSide <= 1 || appData.gearSurface == 0 || adjDivisionSide < (appData.gearTeeth * 2)) {
				for (int i = 0; i < adjDivisionSide + 1; i++) {
					var t  = ((float)i / adjDivisionSide);
					adjSideOutList.Add (t);
					gearOutList.Add (EvaluateGearCurve (t));
				}
				adjSideInList = new List<float> (adjSideOutList);
				gearInList = new List<float> (gearOutList);
			} else {
				// Columns per tooth, rounded down; division 24 with 5 teeth gives 4, and with
				// resolution 1 there are 4 * 2 + 1 = 9 samples across the first tooth's span [0,
				// 0.2].
				var unitCount = Mathf.FloorToInt ((float)adjDivisionSide / (float)appData.gearTeeth);
				var evaluate = adjSideResolution;
				var max = unitCount * (1 << evaluate) + 1;
				var list = new List<float>();
				for (int i = 0; i < max; i++) {
					list.Add (((float)i / (max - 1)) / (float)appData.gearTeeth);
				}
				var values = new List<int>();
				var points = new List<Vector2>();
				var gearValues = new List<float>();
				var c = 1;
				// Samples are mapped to 2D points at radius = gear factor and at their real angle,
				// so the score follows the on-screen outline. The deviation from the chord between
				// neighbours is scaled by 2500 and rounded.
				while (list.Count > (unitCount + 1)) {
					values.Clear ();
					values.Add (0);
					points.Clear ();
					for (int i = 0; i < list.Count; i++) {
						var gear = EvaluateGearCurve (list [i]);
						var angle = list [i] * appData.angle * Mathf.Deg2Rad;
						points.Add (new Vector2 (gear * Mathf.Cos (angle) , gear * Mathf.Sin (angle)));
					}
					for (int i = 1; i < list.Count - 1; i++) {
						var vz1 = (points [i] - points [i - 1]).magnitude;
						var vz2 = (points [i + 1] - points [i]).magnitude;
						var p = vz1 + vz2;
						var value = Mathf.RoundToInt (Mathf.Abs ((((points [i - 1] * vz2) + (points [i + 1] * vz1)) / p - points [i]).magnitude * 2500.0f));
						values.Add (value);
					}
					var c2 = 1;
					var min = values[1];
					for (int i = 2; i < values.Count; i++) {
						if (values[i] < min) {
							min = values[i];
							c2 = 1;
						} else if (values[i] == min) {
							c2++;
						}
					}
					// One lowest-scoring sample is removed per round, taken from the end of the
					// list and then from the start in turn, so thinning is spread over the tooth.
					if (c == 1) {
						for (int i = values.Count - 1; i >= 1; i--) {
							if (values [i] == min) {
								list.RemoveAt (i);
								break;
							}
						}
						c = 0;
					} else {
						for (int i = 1; i <= values.Count - 1; i++) {
							if (values [i] == min) {
								list.RemoveAt (i);
								break;
							}
						}
						c = 1;
					}
				}
				// The last sample is the next tooth's first; it is dropped before the tooth is
				// repeated and 1.0 is added back at the end. In the example, 5 samples become 4
				// per tooth, then 20 plus 1.0.
				list.RemoveAt (list.Count - 1);
				var columnsPerTooth = list.Count;
				for (int j = 0; j < appData.gearTeeth; j++) {
					for (int i = 0; i < columnsPerTooth; i++) {
						gearValues.Add (EvaluateGearCurve (list [i]));
					}
				}
				for (int j = 1; j < appData.gearTeeth; j++) {
					var adder = (float)j / (float)appData.gearTeeth;
					for (int i = 0; i < columnsPerTooth; i++) {
						list.Add (adder + list [i]);
					}
				}
				list.Add (1.0f);
				gearValues.Add (EvaluateGearCurve (1.0f));
				// adjDivisionSide becomes the actual column count, 20 instead of 24 in the
				// example, and the vertex loops in CreateMesh use this value.
				adjDivisionSide = list.Count - 1;
				for (int i = 0; i < adjDivisionSide + 1; i++) {
					var t = ((float)i / adjDivisionSide);
					adjSideOutList.Add (t);
					gearOutList.Add (EvaluateGearCurve (t));
				}
				adjSideInList = new List<float> (adjSideOutList);
				gearInList = new List<float> (gearOutList);
				// Only geared walls take the thinned columns; a wall without gear keeps evenly
				// spaced columns of the same count.
				if ((appData.gearSurface & 1) != 0) {
					adjSideOutList = new List<float> (list);
					gearOutList = new List<float> (gearValues);
				}
				if ((appData.gearSurface & 2) != 0) {
					adjSideInList = new List<float> (list);
					gearInList = new List<float> (gearValues);
				}
			}
			// Column angle = fraction * angle, so the first column lies at 0 and the last at the
			// full angle.
			cosOutAngle = new float[adjSideOutList.Count];
			sinOutAngle = new float[adjSideOutList.Count];
			cosInAngle = new float[adjSideInList.Count];
			sinInAngle = new float[adjSideInList.Count];
			for (int j = 0; j < adjSideOutList.Count; j++) {
				var t = appData.angle * Mathf.Deg2Rad;
				cosOutAngle [j] = Mathf.Cos (adjSideOutList[j] * t);
				sinOutAngle [j] = Mathf.Sin (adjSideOutList[j] * t);
			}
			for (int j = 0; j < adjSideInList.Count; j++) {
				var t = appData.angle * Mathf.Deg2Rad;
				cosInAngle [j] = Mathf.Cos (adjSideInList[j] * t);
				sinInAngle [j] = Mathf.Sin (adjSideInList[j] * t);
			}
		}

		public List<float> adjSideOutList = new List<float> ();
		public List<float> adjSideInList = new List<float> ();
		public List<float> gearOutList = new List<float> ();
		public List<float> gearInList = new List<float> ();

		/// <summary>
		/// Clamped at zero so a curve dipping below zero gives no negative radius.
		/// </summary>
		private float EvaluateCurve(float pos)
		{
			var t = appData.outsideCurve.Evaluate (pos);
			if (t < 0) {
				t = 0;
			}
			return t;
		}

		/// <summary>
		/// Returns the outside radius factor the mesh actually has at pos: the curve value if pos
		/// is one of the rows in list, else a straight interpolation between the two rows around
		/// it. Section faces use it to match the wall's straight segments. Example: rows 0, 0.5, 1
		/// and pos 0.25 give the mean of the values at 0 and 0.5.
		/// </summary>
		private float EvaluateCurveLinear(float pos , List<float> list)
		{
			float value = 0.0f;
			if (list.Contains (pos)) {
				value = appData.outsideCurve.Evaluate (pos);
			} else {
				var lower = 0.0f;
				var upper = 0.0f;
				for (int j = 1; j < list.Count; j++) {
					if (list [j - 1] < pos && list [j] > pos) {
						lower = list [j - 1];
						upper = list [j];
						break;
					}
				}
				var fromLower = pos - lower;
				var toUpper = upper - pos;
				value = ((appData.outsideCurve.Evaluate(lower) * toUpper) + (appData.outsideCurve.Evaluate(upper) * fromLower)) / (fromLower + toUpper);
			}
			if (value < 0) {
				value = 0;
			}
			return (value);
		}

		private float EvaluateInsideCurve(float pos)
		{
			var t = appData.insideCurve.Evaluate (pos);
			if (t < 0) {
				t = 0;
			}
			return t;
		}

		/// <summary>
		/// Same as EvaluateCurveLinear for the inside curve, except that each end value is clamped
		/// before interpolating.
		/// </summary>
		private float EvaluateInsideCurveLinear(float pos , List<float> list)
		{
			float value = 0.0f;
			if (list.Contains (pos)) {
				value = EvaluateInsideCurve (pos);
			} else {
				var lower = 0.0f;
				var upper = 0.0f;
				for (int j = 1; j < list.Count; j++) {
					if (list [j - 1] < pos && list [j] > pos) {
						lower = list [j - 1];
						upper = list [j];
						break;
					}
				}
				var fromLower = pos - lower;
				var toUpper = upper - pos;
				var lowerValue = EvaluateInsideCurve (lower);
				var upperValue = EvaluateInsideCurve (upper);
				value = ((lowerValue * toUpper) + (upperValue * fromLower)) / (fromLower + toUpper);
			}
			if (value < 0) {
				value = 0;
			}
			return (value);
		}

		/// <summary>
		/// Returns 1 without gear. Otherwise the fraction of pos * teeth indexes the gear curve, so
		/// the curve repeats once per tooth: 4 teeth, pos 0.3 gives 1.2, then 0.2. pos 1 gives a
		/// fraction of 0.
		/// </summary>
		private float EvaluateGearCurve(float pos)
		{
			float t = 1.0f;
			if (appData.gearSurface != 0) {
				if (pos > 1.0f) {
					pos = 1.0f;
				}
				pos *= appData.gearTeeth;
				pos -= Mathf.Floor (pos);
				t = appData.gearCurve.Evaluate (pos);
			}
			return(t);
		}

		/// <summary>
		/// Returns the gear value as given; the height fraction does not change it.
		/// </summary>
		private float EvaluateGearMagnitude(float value , float yRate)
		{
			return(value);
		}

		/// <summary>
		/// Parallel working lists for one pass. uv holds atlas coordinates and uv2 the unpacked
		/// coordinates; both get one entry per vertex only in the mesh pass. triangleList holds the
		/// real indices and triangleListN the vertices whose normals each corner should take.
		/// </summary>
		public List<Vector3> vertexList = new List<Vector3>();
		public List<Vector2> uv = new List<Vector2>();
		public List<Vector2> uv2 = new List<Vector2>();
		public List<int> triangleList = new List<int>();
		public List<int> triangleListN = new List<int>();

		/// <summary>
		/// Adds the same indices to both lists, so the corners keep their own normals; triangles
		/// with any edge shorter than MIN_SIZE_SQR allows are skipped.
		/// </summary>
		private void AddTriangle(int v1 , int v2 , int v3)
		{
			if ((vertexList [v1] - vertexList [v2]).sqrMagnitude >= MIN_SIZE_SQR) {
				if ((vertexList [v2] - vertexList [v3]).sqrMagnitude >= MIN_SIZE_SQR) {
					if ((vertexList [v3] - vertexList [v1]).sqrMagnitude >= MIN_SIZE_SQR) {
						triangleList.Add (v1);
						triangleList.Add (v2);
						triangleList.Add (v3);
						triangleListN.Add (v1);
						triangleListN.Add (v2);
						triangleListN.Add (v3);
					}
				}
			}
		}

		/// <summary>
		/// Geometry comes from v1..v3 and normals from vn1..vn3; CreateMeshObject copies each vn's
		/// normal onto its v. This lets duplicated vertices on a seam shade as one surface.
		/// </summary>
		private void AddTriangleN(int v1 , int v2 , int v3 , int vn1 , int vn2 , int vn3)
		{
			if ((vertexList [v1] - vertexList [v2]).sqrMagnitude >= MIN_SIZE_SQR) {
				if ((vertexList [v2] - vertexList [v3]).sqrMagnitude >= MIN_SIZE_SQR) {
					if ((vertexList [v3] - vertexList [v1]).sqrMagnitude >= MIN_SIZE_SQR) {
						triangleList.Add (v1);
						triangleList.Add (v2);
						triangleList.Add (v3);
						triangleListN.Add (vn1);
						triangleListN.Add (vn2);
						triangleListN.Add (vn3);
					}
				}
			}
		}

		/// <summary>
		/// Swapping two corners of a triangle reverses its winding. Callers pass start as one
		/// before the range's first index, so each swap falls on the first two corners; an empty
		/// range does nothing.
		/// </summary>
		private void FlipTriangle(int start , int end)
		{
			for (int i = start; i < end; i += 3) {
				var t = triangleList [i + 1];
				triangleList [i + 1] = triangleList [i + 2];
				triangleList [i + 2] = t;
				t = triangleListN [i + 1];
				triangleListN [i + 1] = triangleListN [i + 2];
				triangleListN [i + 2] = t;
			}
		}

		/// <summary>
		/// Maps a point in the straight, unbent frame to its final position in this order: twist,
		/// bend, shift, scale, rotate, then rounding. rate is the height fraction; CreateMesh
		/// returns early when height is 0, so the division is safe.
		/// </summary>
		private Vector3 GetVertexPosition(float x , float y , float z)
		{
			float rate = y / appData.height;
			if (appData.twistAngle != 0.0f) {
				var tAngle = appData.twistAngle * rate * Mathf.Deg2Rad;
				// Twist turns the XZ position by twistAngle * rate, so the bottom stays fixed and
				// the top turns by the full angle.
				LorvoNorUtil.Rot2DRef(ref x , ref z , tAngle);
			}
			if (appData.bendAngle != 0.0f) {
				// The bend turns the axis into an arc of radius yr = height / bendRad about a line
				// offset in the bend direction, keeping the axis length. With a 90 degree bend and
				// height 1, yr is about 0.637, and the top of the axis lands at x = 0.637, y =
				// 0.637.
				var yr = appData.height / bendRad;
				var tAngle = rate * bendRad;
				var xx = x * cosBendDirection - z * sinBendDirection;
				var zz = x * sinBendDirection + z * cosBendDirection;
				var xz = yr - xx;
				var xx2 = yr - xz * Mathf.Cos (tAngle);
				var zz2 = zz;
				var xx3 = xx2 * cosBendDirection + zz2 * sinBendDirection;
				var zz3 = -xx2 * sinBendDirection + zz2 * cosBendDirection;
				var yy3 = xz * Mathf.Sin (tAngle);
				x = xx3;
				y = yy3;
				z = zz3;
			}
			if (appData.shiftMagnitude != 0.0f) {
				// Shift moves each row sideways by shiftCurve(rate) * magnitude along the shift
				// direction.
				var t = appData.shiftCurve.Evaluate (rate) * appData.shiftMagnitude;
				x += t * sinShiftDirection;
				z += t * cosShiftDirection;
			}
			if (isScaled == true) {
				x *= appData.scale.x;
				y *= appData.scale.y;
				z *= appData.scale.z;
			}
			Vector3 vertex = new Vector3 (x , y , z);
			if (isRotated == true) {
				vertex = rotQuaternion * vertex;
			}
			// Rounding is the last step, so every transform's result lands on the MESH_DELTA grid.
			return LorvoNorUtil.RoundPrecision(vertex , MESH_DELTA);
		}

		private Vector2 GetUvPosition(float x , float y)
		{
			return LorvoNorUtil.RoundPrecision(x , y , MESH_DELTA);
		}

		/// <summary>
		/// Set by CreateMesh for each build so GetVertexPosition skips rotation and scaling when
		/// they are identity.
		/// </summary>
		public Quaternion rotQuaternion;
		public bool isRotated = false;
		public bool isScaled = false;
		public Material material = null;
		/// <summary>
		/// Builds one collider from four vertices of the current pass and files it under
		/// colliderCurrent, named by its index there; nothing happens when no collider parent is
		/// set.
		/// </summary>
		private void MakeColliderObject(int dl , int dr , int ul , int ur)
		{
			if (colliderCurrent == null) {
				return;
			}
			GameObject go = LorvoNorUtil.MakeColliderObject(vertexList[dl] , vertexList[dr] , vertexList[ul] , vertexList[ur] , appData.colliderThickness , appData.colliderSize , MIN_SIZE_SQR , physicMaterial);
			if (go != null) {
				go.transform.parent = colliderCurrent.transform;
				go.name = colliderCurrent.transform.childCount.ToString ();
				colliderList.Add(go);
			}
		}

		/// <summary>
		/// Collider hierarchy of the current build: the root, one sub-root per selected surface,
		/// and every collider made.
		/// </summary>
		public GameObject colliderRoot = null;
		public GameObject colliderCurrent = null;
		public List<GameObject> colliderSubRootList = new List<GameObject> ();
		public PhysicMaterial physicMaterial = null;
		public List<GameObject> colliderList = new List<GameObject> ();
		/// <summary>
		/// Resets collider state, then creates a root with one child per selected surface, but only
		/// if some surface is chosen and thickness is above 0. Unselected surfaces get null entries
		/// so colliderSubRootList[i] matches SURFACE_NAMES[i]. CreateMesh starts a collider pass
		/// under the same condition, so the list is filled whenever it is read.
		/// </summary>
		private void PreCollider()
		{
			colliderRoot = null;
			colliderCurrent = null;
			colliderSubRootList.Clear ();
			colliderList.Clear ();
			if (appData.colliderSurface != 0 && appData.colliderThickness > 0) {
				colliderRoot = new GameObject ();
				colliderRoot.name = appConfig.colliderName;
				for (int i = 0; i < SURFACE_NAMES.Length; i++) {
					var mask = 1 << i;
					if ((appData.colliderSurface & mask) != 0) {
						var go = new GameObject ();
						go.name = SURFACE_NAMES [i];
						go.transform.parent = colliderRoot.transform;
						colliderSubRootList.Add (go);
					} else {
						colliderSubRootList.Add (null);
					}
				}
			}
		}

		/// <summary>
		/// Runs after all passes, when every collider has been filed under its sub-root.
		/// </summary>
		private void PostCollider()
		{
			LorvoNorUtil.DeleteChildHaveNoGrandchild (colliderRoot);
		}

		/// <summary>
		/// Must run before any pass, since the surface loops and UV code test these flags.
		/// </summary>
		private void CheckSurface()
		{
			for (int i = 0; i < SURFACE_NAMES.Length; i++) {
				var mask = 1 << i;
				haveMeshSurface [i] = ((appData.surface & mask) != 0);
				haveColliderSurface [i] = ((appData.colliderSurface & mask) != 0);
				haveSurface [i] = haveMeshSurface [i] || haveColliderSurface [i];
			}
		}

		/// <summary>
		/// A temporary mesh with the normal-source indices computes smooth normals. Each corner
		/// whose geometry vertex differs from its normal source then gets that source's normal,
		/// skipped if zero. The final mesh is built from the real triangles, both UV lists, a flag
		/// that is true when uvSet is not 0, and these normals. Example: on a full circle the
		/// seam's last column copies the first column's normal, so both sides shade alike.
		/// </summary>
		private Mesh CreateMeshObject()
		{
			//We create the Mesh and remove duplicates
			Mesh mesh = new Mesh();

			mesh.vertices = vertexList.ToArray ();
			mesh.triangles = triangleListN.ToArray ();
			mesh.RecalculateNormals ();
			List<Vector3> normals = new List<Vector3> (mesh.normals);
			for (int i = 0; i < triangleList.Count; i++) {
				if (triangleList [i] != triangleListN [i]) {
					var v = normals [triangleListN [i]];
					if (v.sqrMagnitude > 0.0f) {
						normals [triangleList [i]] = v;
					}
				}
			}
			DestroyImmediate (mesh);
			mesh = null;

			Mesh newMesh = LorvoNorUtil.GetDuplicationRemovedMesh(vertexList, triangleList, uv, uv2 , appData.uvSet != 0, normals);

			// meshCenterY comes from the lowest and highest vertex Y; an empty mesh leaves the
			// previous value.
			if (newMesh.vertexCount > 0) {
				newMesh.RecalculateBounds ();
				var minY = newMesh.vertices [0].y;
				var maxY = minY;
				for (int i = 1; i < newMesh.vertices.Length; i++) {
					if (newMesh.vertices [i].y > maxY) {
						maxY = newMesh.vertices [i].y;
					} else if (newMesh.vertices [i].y < minY) {
						minY = newMesh.vertices [i].y;
					}
				}
				meshCenterY = (minY + maxY) / 2.0f;
			}

			// The lists are cleared so the next build starts empty.
			vertexList.Clear();
			uv.Clear();
			triangleList.Clear();
			triangleListN.Clear();

			return newMesh;
		}

		/// <summary>
		/// Builds the mesh and colliders from appData. Zero height, zero radius or zero angle
		/// return an empty mesh before any collider state is touched.
		/// </summary>
		private Mesh CreateMesh()
		{
			if (appData.height <= 0 ||
				appData.radius <= 0 ||
				appData.angle == 0) {
				return new Mesh ();
			}

			CheckSurface ();
			PreCollider ();

			// Exact comparisons: any nonzero rotation component or non-unit scale component
			// enables the matching step in GetVertexPosition.
			if (appData.rotation.x == 0 && appData.rotation.y == 0 && appData.rotation.z == 0) {
				isRotated = false;
			} else {
				isRotated = true;
				rotQuaternion = new Quaternion ();
				rotQuaternion.eulerAngles = appData.rotation;
			}
			if (appData.scale.x == 1 && appData.scale.y == 1 && appData.scale.z == 1) {
				isScaled = false;
			} else {
				isScaled = true;
			}

			//Fan-shaped variable
			//When 360 degrees set, One side and two corners of the arc should not be created
			var isFullCircle = (appData.angle == 360);
			var isClosedBend = false;
			// A closed bend is a 360 degree bend that closes on itself (no shift and equal radius
			// at both ends): the top ring meets the bottom, so caps are skipped and the last row
			// borrows bottom-row normals.
			if (appData.bendAngle == 360 && appData.shiftMagnitude == 0.0f && 
				EvaluateCurve (0.0f) == EvaluateCurve (1.0f)) {
				// The radius ends are compared with exact float equality.
				isClosedBend = true;
			}

			//Inside height enabled
			var enableInMin = false;
			// An inside limit counts as set only when it differs from 0 or 1; a set limit adds an
			// inside cap at that end and clamps the inside rows.
			var enableInMax = false;
			var inHeightMin = 0.0f;
			var inHeightMax = 1.0f;
			if (appData.insideHeightMin != 0.0f) {
				enableInMin = true;
				inHeightMin = appData.insideHeightMin;
			}
			if (appData.insideHeightMax != 1.0f) {
				enableInMax = true;
				inHeightMax = appData.insideHeightMax;
			}

			// 0: no colliders, so only pass 0 runs, as a mesh pass. 1: the collider division
			// equals the mesh division, so pass 0 builds both. 2: a separate collider pass is
			// needed.
			var max = 0;
			if (appData.colliderSurface != 0 && appData.colliderThickness > 0) {
				if (appData.colliderDivisionHeight != appData.divisionHeight ||
					appData.colliderDivisionSide != appData.divisionSide ||
					appData.colliderHeightResolution != appData.heightResolution ||
					appData.colliderSideResolution != appData.sideResolution) {
					max = 2;
				} else {
					max = 1;
				}
			}
			// With max 2 the loop first runs pass 1 for colliders only, then pass 0 for
			// the mesh; the mesh pass runs last so its vertex lists are the ones left for
			// CreateMeshObject.
			for (int pass = ((max != 2) ? 0 : 1); pass >= 0; pass--) {
				// A mesh pass builds render triangles and UVs; a collider pass builds collider boxes.
				var meshPass = pass == 0;
				// With max 0, colliderPass is false on the only pass, so no collider work is done.
				var colliderPass = max == 1 || pass == 1;
				if (pass == 0) {
					adjDivisionHeight = appData.divisionHeight;
					adjDivisionSide = appData.divisionSide;
					adjHeightResolution = appData.heightResolution;
					adjSideResolution = appData.sideResolution;
				} else {
					adjDivisionHeight = appData.colliderDivisionHeight;
					adjDivisionSide = appData.colliderDivisionSide;
					adjHeightResolution = appData.colliderHeightResolution;
					adjSideResolution = appData.colliderSideResolution;
				}

				// CalcAdjHeight runs first because it reads adjDivisionSide before CalcAdjSide may
				// change it.
				CalcAdjHeight ();
				CalcAdjSide ();

				//Vertex Array
				var sideCount = adjDivisionSide + 1;
				var rad = (2 * Mathf.PI) / adjDivisionSide;
				if (!isFullCircle) {
					rad *= appData.angle / 360;
				}

				//Clear the array
				vertexList.Clear ();
				// The lists are cleared for every pass, so CreateMeshObject sees only the last
				// pass's data.
				uv.Clear ();
				uv2.Clear ();
				triangleList.Clear ();
				triangleListN.Clear ();

				//We record the beginning of the outside and inside surfaces
				int[] side = new int[2];

				//Process outside and inside surfaces separately
				//Number 0 is the outside, number 1 is the inside
				for (int surface = ((!haveSurface [0]) ? 1 : 0); surface <= ((!haveSurface [1]) ? 0 : 1); surface++) {
					var makeMesh = false;
					if (meshPass) {
						if ((haveMeshSurface [0] && surface == 0) || (haveMeshSurface [1] && surface == 1)) {
							makeMesh = true;
						}
					}
					var makeColliders = false;
					if (colliderPass) {
						if ((haveColliderSurface [0] && surface == 0) || (haveColliderSurface [1] && surface == 1)) {							
							makeColliders = true;
							if (surface == 0) {
								colliderCurrent = colliderSubRootList [0];
							} else {
								colliderCurrent = colliderSubRootList [1];
							}
						}
					}
					// Each wall is a grid of (adjDivisionHeight + 1) rows by sideCount columns,
					// starting at side[surface]; vertex (row j, column i) is side[surface] + j *
					// sideCount + i. Vertices are added even when only the other pass uses this
					// wall.
					side [surface] = vertexList.Count;
					var triangleStart = triangleList.Count - 1;

					//Height
					for (int j = 0; j <= adjDivisionHeight; j++) {
						//Ratio of height
						var tHeight = 0.0f;
						//Radius according to the numerical ratio
						var tRadius = 0.0f;

						if (surface == 0) {
							tHeight = adjHeightOutList[j];
							tRadius = appData.radius * EvaluateCurve(tHeight);
						} else {						
							tHeight = adjHeightInList[j];
							tRadius = appData.radius * EvaluateInsideCurve(tHeight);
						}

						var height = tHeight * appData.height;

						//Side
						for(int i = 0; i <= adjDivisionSide; i++){
							// Gear scales the radius per column; each wall uses its own gear list,
							// matching its own column angles.
							var tempRadius = tRadius;

							if (surface == 0) {
								if ((appData.gearSurface & 1) != 0) {
									tempRadius *= EvaluateGearMagnitude (gearOutList [i] , tHeight);
								}
							} else {
								if ((appData.gearSurface & 2) != 0) {
									tempRadius *= EvaluateGearMagnitude (gearInList [i] , tHeight);
								}
							}

							var tempX = tempRadius * ((surface != 0) ? cosInAngle [i] : cosOutAngle [i]);
							var tempZ = tempRadius * ((surface != 0) ? sinInAngle [i] : sinOutAngle [i]);

							vertexList.Add(GetVertexPosition(tempX , height , tempZ));
							// In the atlas, the outside wall uses u 0..0.25 and the inside wall
							// 0.25..0.5, both with v 0.75..1. Inside u is mirrored; uvSet 2 undoes
							// the mirror in uv2. Example: an outside vertex at side 0.5, height
							// 0.5 gets (0.125, 0.875).
							if (meshPass) {
								var uvSide = ((surface != 0) ? adjSideInList[i] : adjSideOutList[i]);
								var uvHeight = tHeight;
								var unmirroredSide = uvSide;
								if (surface == 1) {
									uvSide = 1.0f - uvSide;
								}
								var atlasSide = uvSide;
								var atlasHeight = uvHeight;
								if (surface == 0) {
									atlasSide /= 4.0f;
								} else {
									atlasSide =  (atlasSide / 4.0f) + 0.25f;
								}
								atlasHeight = (atlasHeight / 4.0f) + 0.75f;
								uv.Add(GetUvPosition(atlasSide , atlasHeight));
								if (appData.uvSet == 2) {
									uvSide = unmirroredSide;
								}
								uv2.Add(GetUvPosition(uvSide , uvHeight));
							}
						}
					}

					// Corners of the current quad; each step moves all four by one column.
					var downLeft = side[surface];
					var downRight = downLeft + 1;
					var upLeft = downLeft + sideCount;
					var upRight = upLeft + 1;

					for(int j = 0; j < adjDivisionHeight; j++){
						// All quads but the last in a row; the last is handled below so the
						// full-circle seam can take special normals.
						for(int i = 0; i < adjDivisionSide - 1; i ++){
							if (makeColliders == true) {
								MakeColliderObject (downLeft, downRight, upLeft, upRight);
							}
							if (makeMesh) {
								// On a closed bend the top row coincides with the bottom row, so
								// the top corners take their normals from the bottom row
								// (side[surface] + i) and the join shades smoothly.
								if(isClosedBend && j == adjDivisionHeight - 1){
									// The twist sign picks the diagonal: a negative twist splits
									// each quad along downLeft-upRight, otherwise along
									// upLeft-downRight.
									if(appData.twistAngle < 0) {								
										//Difference of normal direction correction
										AddTriangleN(downLeft , upLeft , upRight , downLeft , side[surface] + i, side[surface] + 1 + i);
										AddTriangleN(downRight , downLeft , upRight , downRight , downLeft , side[surface] + 1 + i);
									}else{
										//Difference of normal direction correction
										AddTriangleN(upLeft , upRight , downRight , side[surface] + i , side[surface] + 1 + i , downRight);
										AddTriangleN(downRight , downLeft , upLeft , downRight , downLeft , side[surface] + i);
									}
								}else{
									if(appData.twistAngle < 0){
										AddTriangle(downLeft , upLeft , upRight);
										AddTriangle(downRight , downLeft , upRight);
									}else{
										AddTriangle(upLeft , upRight , downRight);
										AddTriangle(downRight , downLeft , upLeft);
									}
								}
							}

							upLeft++;
							upRight++;
							downRight++;
							downLeft++;
						}

						if (makeColliders == true) {
							MakeColliderObject (downLeft, downRight, upLeft, upRight);
						}
						if (makeMesh) {
							// Full circle: the seam quad takes normals from the first column of
							// the same rows (side[surface] + j * sideCount), hiding the shading
							// seam.
							if(isFullCircle){
								if(appData.twistAngle < 0){
									//Difference of normal direction correction
									AddTriangleN(downLeft , upLeft , upRight , downLeft , upLeft , side[surface] + (j + 1) * sideCount);
									AddTriangleN(downRight , downLeft , upRight , side[surface] + j * sideCount , downLeft , side[surface] + (j + 1) * sideCount);
								}else{
									//Difference of normal direction correction
									AddTriangleN(upLeft , upRight , downRight , upLeft , side[surface] + (j + 1) * sideCount , side[surface] + j * sideCount);
									AddTriangleN(downRight , downLeft , upLeft , side[surface] + j * sideCount , downLeft , upLeft);
								}
							}else{
								if(appData.twistAngle < 0){
									AddTriangle(downLeft , upLeft , upRight);
									AddTriangle(downRight , downLeft , upRight);
								}else{
									AddTriangle(upLeft , upRight , downRight);
									AddTriangle(downRight , downLeft , upLeft);
								}
							}
						}

						// Two steps skip past the row's last column so the walker starts the next
						// row at column 0.
						downLeft += 2;
						downRight += 2;
						upLeft += 2;
						upRight += 2;
					}

					//Reverse of the inside surface
					if (makeMesh && surface > 0) {
						// The inside wall faces inward, so its winding is reversed.
						FlipTriangle (triangleStart, triangleList.Count - 1);
					}
				}

				//Bottom and top
				if(!isClosedBend){
					// end 0 is the bottom and end 1 the top; they map to surface bits 4 and 5, and
					// their inside caps to 6 and 7.
					for(int end = 0;end <= 1;end++){
						// Each end gets one cap ring, plus a second inner cap (cap 1) when the
						// inside height is cut short at that end.
						for (int capCount = (end == 0 && enableInMin || end != 0 && enableInMax) ? 2 : 1, cap = 0; cap < capCount; cap++) {
							// The collider sub-root index 4 + end + cap * 2 follows the same
							// order.
							var makeMesh = false;
							if (meshPass) {
								if ((haveMeshSurface [4] && end == 0 && cap == 0) || (haveMeshSurface [5] && end == 1 && cap == 0) ||
									(haveMeshSurface [6] && end == 0 && cap == 1) || (haveMeshSurface [7] && end == 1 && cap == 1)) {
									makeMesh = true;
								}
							}
							var makeColliders = false;
							if (colliderPass) {
								if ((haveColliderSurface [4] && end == 0 && cap == 0) || (haveColliderSurface [5] && end == 1 && cap == 0) ||
									(haveColliderSurface [6] && end == 0 && cap == 1) || (haveColliderSurface [7] && end == 1 && cap == 1)) {
									makeColliders = true;
									colliderCurrent = colliderSubRootList [4 + end + (cap * 2)];
								}
							}
							// Cap vertices come in pairs per column, an outer-ring vertex and then
							// an inner-ring vertex, so quad i starts at sideStart + 2i.
							var sideStart = vertexList.Count;
							// Cap 0 is the outer cap at height 0 or 1; cap 1 is the cap
							// closing the inside at insideHeightMin or insideHeightMax.
							var height = (float)end;
							if (cap == 1) {
								if (end == 0) {
									height = inHeightMin;
								} else if (end == 1) {
									height = inHeightMax;
								}
							}
							var height2 = height * appData.height;
							// Cap 0 spans from the outside radius to the inside radius at this
							// end. If an inside cap exists here, the outer cap reaches the centre
							// instead; cap 1 spans from the inside radius at the inside limit to
							// the centre. Example: insideHeightMin 0.2 gives a full bottom disk at
							// y 0 and a second disk closing the inside at 0.2 of the height.
							var tempRadius = appData.radius * EvaluateCurve (end);
							var tempRadius2 = appData.radius * EvaluateInsideCurve (end != 0 ? 1.0f : 0.0f);
							if (cap == 1) {
								tempRadius = appData.radius * EvaluateInsideCurve (height);
								tempRadius2 = 0.0f;
							} else if(capCount == 2){
								tempRadius2 = 0.0f;
							}
							for (int i = 0; i <= adjDivisionSide; i++) {
								var tempRadius3 = tempRadius;
								var tempRadius4 = tempRadius2;
								if ((cap == 0 && (appData.gearSurface & 1) != 0) ||
									(cap == 1 && (appData.gearSurface & 2) != 0)) {
									tempRadius3 *= EvaluateGearMagnitude ((cap == 0 ? gearOutList : gearInList) [i] , height);
								}
								if ((cap == 1 && (appData.gearSurface & 1) != 0) ||
									(cap == 0 && (appData.gearSurface & 2) != 0)) {
									tempRadius4 *= EvaluateGearMagnitude (gearInList [i] , height);
								}
								var X = 0.0f;
								var Z = 0.0f;
								// The first ring uses the outside column angles on cap 0 and the
								// inside ones on cap 1; the second ring takes the other set.
								if (cap == 0) {
									X = cosOutAngle [i];
									Z = sinOutAngle [i];
								} else {
									X = cosInAngle [i];
									Z = sinInAngle [i];
								}
								var tempX = tempRadius3 * X;
								var tempZ = tempRadius3 * Z;
								var X2 = 0.0f;
								var Z2 = 0.0f;
								if (cap != 0) {
									X2 = cosOutAngle [i];
									Z2 = sinOutAngle [i];
								} else {
									X2 = cosInAngle [i];
									Z2 = sinInAngle [i];
								}
								var tempX2 = tempRadius4 * X2;
								var tempZ2 = tempRadius4 * Z2;
								vertexList.Add (GetVertexPosition (tempX , height2 , tempZ));
								vertexList.Add (GetVertexPosition (tempX2 , height2 , tempZ2));
								if (meshPass) {
									// Each cap maps as a disk centred at (0.5, 0.5) with radius
									// 0.5 on the outer ring; the inner ring is scaled by the
									// inner/outer radius ratio.
									var outerScale = 0.5f;
									if ((cap == 0 && (appData.gearSurface & 1) != 0) ||
										(cap == 1 && (appData.gearSurface & 2) != 0)) {
										outerScale *= EvaluateGearMagnitude ((cap == 0 ? gearOutList : gearInList) [i] , height);
									}
									var outerU = (outerScale * X) + 0.5f;
									var outerV = (outerScale * Z) + 0.5f;
									var innerU = 0.0f;
									var innerV = 0.0f;
									// The check avoids a division by zero when the outer ring has
									// zero radius; the inner UV then stays at (0, 0).
									if (tempRadius > 0.0f) {
										var innerScale = tempRadius2 / tempRadius / 2.0f;
										if ((cap == 1 && (appData.gearSurface & 1) != 0) ||
											(cap == 0 && (appData.gearSurface & 2) != 0)) {
											innerScale *= gearInList [i];
										}
										innerU = (innerScale * X2) + 0.5f;
										innerV = (innerScale * Z2) + 0.5f;
									}

									var unflippedOuterU = outerU;
									var unflippedInnerU = innerU;
									// u is mirrored on the bottom outer cap and the top inside
									// cap; uvSet 2 undoes it in uv2.
									if ((end == 0 && cap == 0) || (end != 0 && cap == 1)) {
										outerU = 1.0f - outerU;
										innerU = 1.0f - innerU;
									}

									var atlasOuterU = outerU;
									var atlasInnerU = innerU;
									var atlasOuterV = outerV;
									var atlasInnerV = innerV;
									// The four caps fill the atlas row v 0.5..0.75 as quarters:
									// bottom, top, inside bottom, inside top. A top inside cap's
									// centre goes to u 0.125 + 0.5 + 0.25 = 0.875, v 0.625.
									atlasOuterU /= 4.0f;
									atlasInnerU /= 4.0f;
									atlasOuterV = (atlasOuterV / 4.0f) + 0.5f;
									atlasInnerV = (atlasInnerV / 4.0f) + 0.5f;

									if (cap == 1) {
										atlasOuterU += 0.5f;
										atlasInnerU += 0.5f;
									}
									if (end == 1) {
										atlasOuterU += 0.25f;
										atlasInnerU += 0.25f;
									}

									uv.Add(GetUvPosition(atlasOuterU , atlasOuterV));
									uv.Add(GetUvPosition(atlasInnerU , atlasInnerV));
									if (appData.uvSet == 2) {
										outerU = unflippedOuterU;
										innerU = unflippedInnerU;
									}
									uv2.Add(GetUvPosition(outerU , outerV));
									uv2.Add(GetUvPosition(innerU , innerV));
								}
							}
							var triangleStart = triangleList.Count - 1;
							// Quads between adjacent columns. On a full circle the last quad wraps
							// back to sideStart, so the loop stops one early and the final column
							// pair is left out of the cap triangles.
							for (int i = 0; i < adjDivisionSide - ((!isFullCircle) ? 0 : 1); i++) {
								var quad = sideStart + (i << 1);
								if (makeColliders == true) {
									MakeColliderObject (quad , quad + 1 , quad + 2 , quad + 3);
								}
								if (makeMesh == true) {
									AddTriangle (quad, quad + 2, quad + 1);
									AddTriangle (quad + 1, quad + 2, quad + 3);
								}
							}
							if (isFullCircle) {
								var quad = sideStart + ((adjDivisionSide - 1) << 1);
								if (makeColliders == true) {
									MakeColliderObject (quad , quad + 1 , quad + 2 , quad + 3);
								}
								if (makeMesh == true) {
									AddTriangle (quad, sideStart, quad + 1);
									AddTriangle (quad + 1, sideStart, sideStart + 1);
								}
							}
							if (makeMesh == true) {
								// The top outer cap and the bottom inside cap get reversed
								// winding, so the two caps at each end face opposite ways.
								if ((end != 0 && cap == 0) || (end == 0 && cap == 1)) {
									FlipTriangle (triangleStart, triangleList.Count - 1);
								}
							}
						}
					}
				}

				//Widthwise
				if (!isFullCircle) {
					//Added processing because the width of the sides is sometimes not clear by the length ratio 
					if (haveSurface [2] || haveSurface [3]) {
						// The first vertex of the section faces, used to borrow bottom normals when a
						// 360 degree bend closes.
						var sectionStart = vertexList.Count;
						// Section faces are built only for a partial circle; each row from
						// adjHeightInOutList adds four vertices, an outer and inner pair at the
						// start angle and then at the end angle.
						for (int row = 0; row < adjHeightInOutList.Count; row++) {
							var tempHeight = adjHeightInOutList [row];
							// Interpolated radii keep the section edges on the wall's straight
							// segments, including at rows that one wall does not have.
							var tempR = appData.radius * EvaluateCurveLinear(adjHeightInOutList[row], adjHeightOutList);
							var tempR2 = appData.radius * EvaluateInsideCurveLinear(adjHeightInOutList[row], adjHeightInList);

							for (int i = 0; i <= adjDivisionSide; i += adjDivisionSide) {
								var tempR3 = tempR;
								var tempR4 = tempR2;
								var tempA = EvaluateGearCurve ((float)i / (float)adjDivisionSide);
								if ((appData.gearSurface & 1) != 0) {
									tempR3 *= tempA;
								}
								if ((appData.gearSurface & 2) != 0) {
									tempR4 *= tempA;
								}
								var tempH = tempHeight * appData.height;
								// Outside the inside-height band the inner radius is 0, so the
								// section there runs down to the axis.
								if ((enableInMin == true && tempHeight <= inHeightMin) || (enableInMax == true && tempHeight >= inHeightMax)) {
									tempR4 = 0.0f;
								}
								// Outside tables serve both radii: both side lists start at 0 and
								// end at 1, so the first and last angles match.
								var tempCOSC = cosOutAngle[i];
								var tempSINC = sinOutAngle[i];
								var tempX = tempR3 * tempCOSC;
								var tempZ = tempR3 * tempSINC;
								var tempX2 = tempR4 * tempCOSC;
								var tempZ2 = tempR4 * tempSINC;
								vertexList.Add (GetVertexPosition (tempX , tempH , tempZ));
								vertexList.Add (GetVertexPosition (tempX2 , tempH , tempZ2));
								if (meshPass) {
									// The largest outer radius along the height; section u is scaled
									// by it so the widest row fills 0..1.
									var maxRadius = 0.0f;
									// Section u is centred at 0.5; the start edge grows to the
									// right and the end edge to the left, scaled by the largest
									// radius. Example: maxRadius 2 and an outer radius of 1 at the
									// start give u 0.75.
									for (int j = 0; j <= adjDivisionHeight; j++) {
										var s = appData.radius * EvaluateCurve (adjHeightOutList [j]);
										if ((appData.gearSurface & 1) != 0) {
											s *= EvaluateGearMagnitude (gearOutList [i] , adjHeightOutList [j]);
										}
										if (s > maxRadius) {
											maxRadius = s;
										}
									}
									var outerU = 0.5f;
									var innerU = 0.5f;
									if (maxRadius != 0) {
										if (tempR > 0) {
											if (i == 0) {
												outerU += tempR3 / maxRadius / 2.0f;
											} else {
												outerU -= tempR3 / maxRadius / 2.0f;
											}
										}
										if (tempR > 0) {
											if (i == 0) {
												innerU += tempR4 / maxRadius / 2.0f;
											} else {
												innerU -= tempR4 / maxRadius / 2.0f;
											}
										}
									}
									// Height fraction is v. With uvSet 0 the atlas places sections
									// in u 0.5..1, v 0.75..1; with other sets uv equals uv2.
									var uvHeight = (adjHeightInOutList [row]);
									uv2.Add (GetUvPosition (outerU , uvHeight));
									uv2.Add (GetUvPosition (innerU , uvHeight));
									if (appData.uvSet == 0) {
										outerU = (outerU / 2.0f) + 0.5f;
										innerU = (innerU / 2.0f) + 0.5f;
										uvHeight = (uvHeight / 4.0f) + 0.75f;
									}
									uv.Add (GetUvPosition (outerU , uvHeight));
									uv.Add (GetUvPosition (innerU , uvHeight));
								}
							}
							// From the last eight vertices: Q2, Q3, Q4 and P1 are this row's end
							// inner, end outer, start inner and start outer; P2 to P5 are the same
							// four from the previous row. Surface bit 2 uses the end-angle edge
							// and bit 3 the start edge.
							if (row > 0) {
								var tempQ1 = vertexList.Count;
								var tempQ2 = tempQ1 - 1;
								var tempQ3 = tempQ1 - 2;
								var tempQ4 = tempQ1 - 3;
								var tempP1 = tempQ1 - 4;
								var tempP2 = tempQ1 - 5;
								var tempP3 = tempQ1 - 6;
								var tempP4 = tempQ1 - 7;
								var tempP5 = tempQ1 - 8;
								if (colliderPass) {
									if (haveColliderSurface [2]) {
										colliderCurrent = colliderSubRootList [2];
										MakeColliderObject (tempQ3, tempQ2, tempP3, tempP2);
									}
									if (haveColliderSurface [3]) {
										colliderCurrent = colliderSubRootList [3];
										MakeColliderObject (tempQ4, tempP1, tempP4, tempP5);
									}
								}
								if (meshPass) {
									// On a closed bend the last row meets the first, so its
									// corners borrow normals from the first row's matching
									// vertices (sectionStart + 0..3).
									if (row == adjHeightInOutList.Count - 1 && isClosedBend) {
										if (haveMeshSurface [2]) {
											//Difference of normal direction correction
											AddTriangleN (tempQ2, tempP2, tempQ3, sectionStart + 3, tempP3, sectionStart + 2);
											AddTriangleN (tempQ3, tempP2, tempP3, sectionStart + 3, tempP2, tempP3);
										}
										if (haveMeshSurface [3]) {
											//Difference of normal direction correction
											AddTriangleN (tempQ4, tempP1, tempP4, sectionStart + 1, sectionStart, tempP5);
											AddTriangleN (tempP1, tempP5, tempP4, sectionStart + 1, tempP5, tempP4);
										}
									} else {
										if (haveMeshSurface [2]) {
											AddTriangle (tempQ2, tempP2, tempQ3);
											AddTriangle (tempQ3, tempP2, tempP3);
										}
										if (haveMeshSurface [3]) {
											AddTriangle (tempQ4, tempP1, tempP4);
											AddTriangle (tempP1, tempP5, tempP4);
										}
									}
								}
							}
						}
					}
				}
			}
			// A negative product of the scale components mirrors the geometry, so every triangle's
			// winding is reversed to keep faces pointing out; scale (-1, 1, 1) does this, (-1, -1,
			// 1) does not.
			if (appData.scale.x * appData.scale.y * appData.scale.z < 0) {
				FlipTriangle (0 , triangleList.Count - 1);
			}
			// Both passes are done, so the collider hierarchy is finished; the mesh comes from the
			// lists left by pass 0.
			PostCollider ();
			return CreateMeshObject ();
		}
	}
}

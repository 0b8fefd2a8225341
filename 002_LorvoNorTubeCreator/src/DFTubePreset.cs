/*
 * Holds a list of tube shape settings and moves it to and from a JSON file, checking a version
 * string on load. Save stamps the current version before writing. Load reads into a temporary
 * instance and takes over its fields through Copy only when that version is in the accepted set;
 * otherwise it shows an editor dialog and leaves this instance unchanged. SortByName reorders the
 * list and reports where the previously selected entry ended up. SetDefaultPreset rebuilds the
 * list as a fixed set of built-in shapes.
 */
namespace LorvoNor.TubeCreator {
	//--------------------
	// DFTubePreset
	//--------------------
	[System.Serializable]
	public class DFTubePreset
	{
		//--------------------
		// public - const
		//--------------------
		[System.NonSerialized] public const string CURRENT_VERSION = "1.1";

		//--------------------
		// public - static
		//--------------------
		[System.NonSerialized] public static string appName;

		//--------------------
		// public
		//--------------------
		[System.NonSerialized] public string[] compatibleVersions = {"1.0", "1.1"};

		//--------------------
		// public - serialize
		//--------------------
		public string version;
		public System.Collections.Generic.List<DFTubeData> tubeDataList;

		//--------------------
		// public - runtime
		//--------------------
		[System.NonSerialized] public string configPath = null;

		//--------------------
		// public
		//--------------------
		//----------------------------------------
		public DFTubePreset()
		{
			// A new preset counts as the current version and starts with an empty, non-null list,
			// which SortByName's Count check and SetDefaultPreset's Clear depend on.
			version = CURRENT_VERSION;
			tubeDataList = new System.Collections.Generic.List<DFTubeData>();
		}

		//----------------------------------------
		public void UpdateVersion()
		{
			// Save calls this just before serializing, so a preset read from a "1.0" file is
			// written back as CURRENT_VERSION, which must itself stay in compatibleVersions for
			// Load to accept files this class wrote.
			this.version = CURRENT_VERSION;
		}

		//----------------------------------------
		public bool IsCompatibleVersion()
		{
			bool ret = false;
			// Exact, case-sensitive match of version against the accepted list: "1.1" gives true,
			// while "1.2" or a null version gives false.
			System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>(compatibleVersions);
			if(list.Contains(version))
			{
				ret = true;
			}

			return ret;
		}

		//----------------------------------------
		public void Copy(DFTubePreset src)
		{
			// Takes src's list reference rather than its items, so both presets share one list
			// afterwards; compatibleVersions and configPath keep their current values.
			this.version = src.version;
			this.tubeDataList = src.tubeDataList;
		}

		//----------------------------------------
		public int SortByName(int mode, int selectedIndex)
		{
			// Stays 0 when there are fewer than two entries, since nothing can move.
			int result = 0;

			if(tubeDataList.Count >= 2)
			{
				// The name is captured before sorting because the index stops pointing at it
				// afterwards. An out-of-range selectedIndex leaves the empty string, which matches
				// only an entry with an empty name, so the result normally stays 0.
				string selectedName = string.Empty;
				if(selectedIndex >= 0 && tubeDataList.Count > selectedIndex)
				{
					selectedName = tubeDataList[selectedIndex].name;
				}

				// Mode 1 sorts ascending and mode 2 descending with culture-sensitive
				// string.Compare. Any other mode leaves the order alone but still looks up the
				// selected name. List.Sort is not stable, so entries with equal names may swap.
				if(mode == 1)
				{
					tubeDataList.Sort((DFTubeData c1, DFTubeData c2) => {
						return string.Compare(c1.name, c2.name);
					});
				}
				else if(mode == 2)
				{
					tubeDataList.Sort((DFTubeData c1, DFTubeData c2) => {
						return string.Compare(c2.name, c1.name);
					});
				}

				// Example: names [B, A, C], selectedIndex 0 (B), mode 1 gives [A, B, C] and
				// returns 1. With duplicate names the first match wins, which may not be the entry
				// that was selected.
				for(int i=0;i<tubeDataList.Count;i++)
				{
					if(tubeDataList[i].name == selectedName)
					{
						result = i;
						break;
					}
				}
			}

			return result;
		}

		//----------------------------------------
		public bool Save(string path)
		{
			bool ret = false;

			// Stamping first means the JSON always carries CURRENT_VERSION; the return value is
			// whatever LorvoNorUtil.SaveJson reports.
			UpdateVersion();
			ret = LorvoNorUtil.SaveJson<DFTubePreset>(path, this);

			return ret;
		}

		//----------------------------------------
		public bool Load(string path)
		{
			bool ret = false;

			// Reading into a separate instance means a failed or incompatible read leaves this
			// list untouched. A null result returns false with no dialog. A version outside
			// compatibleVersions shows a dialog titled with appName and also returns false.
			DFTubePreset p = LorvoNorUtil.LoadJson<DFTubePreset>(path, "tubeDataList");
			if(p != null)
			{
				if( !p.IsCompatibleVersion() )
				{
					UnityEditor.EditorUtility.DisplayDialog(appName, "This file may be incompatible version:\n'"+path+"'", "OK");
				}
				else
				{
					Copy(p);
					ret = true;
				}
			}

			return ret;
		}

		//----------------------------------------
		public void SetDefaultPreset()
		{
			// Clearing first replaces any user presets rather than appending to them. Each entry
			// below starts from DFTubeData's own defaults and sets only the fields that differ, so
			// changing those defaults changes these shapes too. The list ends with 16 entries in
			// this order.
			tubeDataList.Clear();

			DFTubeData w;

			w = new DFTubeData();
			w.name = "Tube";
			w.thickness = 0.2f;
			tubeDataList.Add(w);

			w = new DFTubeData();
			w.name = "Half Tube";
			w.divisionSide /= 2;
			w.thickness = 0.2f;
			w.angle = 180;
			tubeDataList.Add(w);

			w = new DFTubeData();
			w.name = "Cylinder";
			w.thickness = 1.0f;
			tubeDataList.Add(w);

			w = new DFTubeData();
			w.name = "Cup";
			w.thickness = 0.2f;
			w.insideHeightMin = 0.05f;
			tubeDataList.Add(w);

			w = new DFTubeData();
			w.name = "Cone";
			w.thickness = 1.0f;
			w.outsideCurve = UnityEngine.AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 0.0f);
			tubeDataList.Add(w);

			w = new DFTubeData();
			w.name = "Rugby Ball";
			w.heightResolution = 3;
			w.thickness = 1.0f;
			w.outsideCurve = UnityEngine.AnimationCurve.EaseInOut(0.0f, 0.0f, 0.5f, 1.0f);
			// PingPong mirrors the curve past its last key, so the ease from 0 to 1 over 0..0.5
			// runs back down to 0 over 0.5..1, giving a profile that is zero at both ends.
			w.outsideCurve.postWrapMode = UnityEngine.WrapMode.PingPong;
			LorvoNorUtil.MoveCurveKeyTangent(w.outsideCurve, 0, 3.0f, 3.0f);
			tubeDataList.Add(w);

			w = new DFTubeData();
			w.name = "Bowl";
			w.height = 0.00001f;
			w.radius = 1.0f;
			w.thickness = 0.1f;
			w.angle = 180;
			w.bendAngle = 180;
			w.bendDirection = 90;
			w.shiftDirection = 180;
			tubeDataList.Add(w);

			w = new DFTubeData();
			w.name = "Donut";
			w.height = 4;
			w.radius = 0.2f;
			w.thickness = 1.0f;
			w.bendAngle = 360;
			tubeDataList.Add(w);

			w = new DFTubeData();
			w.name = "Coil";
			w.divisionHeight = 40;
			w.divisionSide = 10;
			w.height = 10;
			w.radius = 0.2f;
			w.thickness = 1.0f;
			w.bendAngle = 1080;
			w.shiftMagnitude = 3.0f;
			tubeDataList.Add(w);

			w = new DFTubeData();
			w.name = "Spiral Slide";
			w.divisionHeight = 20;
			w.divisionSide = 10;
			w.height = 5;
			w.radius = 0.5f;
			w.thickness = 0.2f;
			w.angle = 180;
			w.bendAngle = 360;
			w.shiftMagnitude = -1.0f;
			w.rotation = new UnityEngine.Vector3(90.0f, 0.0f, 0.0f);
			tubeDataList.Add(w);

			w = new DFTubeData();
			w.name = "Loop Slide";
			w.divisionHeight = 20;
			w.divisionSide = 10;
			w.height = 5;
			w.radius = 0.5f;
			w.thickness = 0.2f;
			w.angle = 180;
			w.bendAngle = 360;
			w.bendDirection = 90;
			w.shiftMagnitude = 1.0f;
			w.shiftDirection = 90;
			w.rotation = new UnityEngine.Vector3(90.0f, 0.0f, 0.0f);
			tubeDataList.Add(w);

			w = new DFTubeData();
			w.name = "Pyramid";
			w.divisionHeight = 10;
			w.divisionSide = 4;
			w.height = 1;
			w.radius = 1;
			w.thickness = 1;
			w.outsideCurve = UnityEngine.AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 0.0f);
			w.colliderSize = 1;
			tubeDataList.Add(w);

			w = new DFTubeData();
			w.name = "Star";
			w.divisionHeight = 10;
			w.divisionSide = 10;
			w.height = 0.5f;
			w.radius = 1;
			w.thickness = 1;
			// The same mirroring turns a linear ramp from 0 to 1 on 0..0.5 into a triangle peaking
			// at 0.5; the gear curve below uses the same trick between 0.5 and 1.
			w.outsideCurve = UnityEngine.AnimationCurve.Linear(0.0f, 0.0f, 0.5f, 1.0f);
			w.outsideCurve.postWrapMode = UnityEngine.WrapMode.PingPong;
			w.gearSurface = 1;
			w.gearTeeth = 5;
			w.gearCurve = UnityEngine.AnimationCurve.Linear(0.0f, 0.5f, 0.5f, 1.0f);
			w.gearCurve.postWrapMode = UnityEngine.WrapMode.PingPong;
			w.rotation = new UnityEngine.Vector3(36.0f, 0.0f, 90.0f);
			w.colliderSize = 1;
			tubeDataList.Add(w);

			w = new DFTubeData();
			w.name = "Gear";
			w.divisionHeight = 5;
			w.divisionSide = 40;
			w.heightResolution = 3;
			w.sideResolution = 3;
			w.height = 0.5f;
			w.radius = 1;
			w.useThickness = false;
			// Gear and Internal Gear share this outside curve and the gear curve; they differ only
			// in the inside curve levels (0.52/0.5 here, 0.82/0.8 there) and in gearSurface, which
			// is 1 here and 2 there.
			w.outsideCurve = UnityEngine.AnimationCurve.EaseInOut(0.0f, 0.96f, 0.04f, 1.0f);
			w.outsideCurve.postWrapMode = UnityEngine.WrapMode.PingPong;
			LorvoNorUtil.MoveCurveKeyTangent(w.outsideCurve, 0, 1.0f, 1.0f);
			LorvoNorUtil.MoveCurveKeyTangent(w.outsideCurve, 1, 0.0f, 0.0f);
			LorvoNorUtil.AddCurveKey(w.outsideCurve, 0.5f, 1.0f, 0.0f, 0.0f);
			w.insideCurve = UnityEngine.AnimationCurve.EaseInOut(0.0f, 0.52f, 0.04f, 0.5f);
			w.insideCurve.postWrapMode = UnityEngine.WrapMode.PingPong;
			LorvoNorUtil.MoveCurveKeyTangent(w.insideCurve, 0, -1.0f, -1.0f);
			LorvoNorUtil.MoveCurveKeyTangent(w.insideCurve, 1, 0.0f, 0.0f);
			LorvoNorUtil.AddCurveKey(w.insideCurve, 0.5f, 0.5f, 0.0f, 0.0f);
			w.gearSurface = 1;
			w.gearTeeth = 8;
			w.gearCurve = UnityEngine.AnimationCurve.EaseInOut(0.0f, 0.8f, 0.2f, 0.8f);
			w.gearCurve.postWrapMode = UnityEngine.WrapMode.PingPong;
			LorvoNorUtil.MoveCurveKeyTangent(w.gearCurve, 0, 0.0f, 0.0f);
			LorvoNorUtil.MoveCurveKeyTangent(w.gearCurve, 1, 0.0f, 0.0f);
			LorvoNorUtil.AddCurveKey(w.gearCurve, 0.3f, 1.0f, 0.0f, 0.0f);
			LorvoNorUtil.AddCurveKey(w.gearCurve, 0.5f, 1.0f, 0.0f, 0.0f);
			w.colliderSize = 2;
			tubeDataList.Add(w);

			w = new DFTubeData();
			w.name = "Internal Gear";
			w.divisionHeight = 5;
			w.divisionSide = 40;
			w.heightResolution = 3;
			w.sideResolution = 3;
			w.height = 0.5f;
			w.radius = 1;
			w.useThickness = false;
			w.outsideCurve = UnityEngine.AnimationCurve.EaseInOut(0.0f, 0.96f, 0.04f, 1.0f);
			w.outsideCurve.postWrapMode = UnityEngine.WrapMode.PingPong;
			LorvoNorUtil.MoveCurveKeyTangent(w.outsideCurve, 0, 1.0f, 1.0f);
			LorvoNorUtil.MoveCurveKeyTangent(w.outsideCurve, 1, 0.0f, 0.0f);
			LorvoNorUtil.AddCurveKey(w.outsideCurve, 0.5f, 1.0f, 0.0f, 0.0f);
			w.insideCurve = UnityEngine.AnimationCurve.EaseInOut(0.0f, 0.82f, 0.04f, 0.8f);
			w.insideCurve.postWrapMode = UnityEngine.WrapMode.PingPong;
			LorvoNorUtil.MoveCurveKeyTangent(w.insideCurve, 0, -1.0f, -1.0f);
			LorvoNorUtil.MoveCurveKeyTangent(w.insideCurve, 1, 0.0f, 0.0f);
			LorvoNorUtil.AddCurveKey(w.insideCurve, 0.5f, 0.8f, 0.0f, 0.0f);
			w.gearSurface = 2;
			w.gearTeeth = 8;
			w.gearCurve = UnityEngine.AnimationCurve.EaseInOut(0.0f, 0.8f, 0.2f, 0.8f);
			w.gearCurve.postWrapMode = UnityEngine.WrapMode.PingPong;
			LorvoNorUtil.MoveCurveKeyTangent(w.gearCurve, 0, 0.0f, 0.0f);
			LorvoNorUtil.MoveCurveKeyTangent(w.gearCurve, 1, 0.0f, 0.0f);
			LorvoNorUtil.AddCurveKey(w.gearCurve, 0.3f, 1.0f, 0.0f, 0.0f);
			LorvoNorUtil.AddCurveKey(w.gearCurve, 0.5f, 1.0f, 0.0f, 0.0f);
			w.colliderSize = 2;
			tubeDataList.Add(w);

			w = new DFTubeData();
			w.name = "Screw";
			w.divisionHeight = 40;
			w.divisionSide = 20;
			w.height = 2;
			w.radius = 0.5f;
			w.thickness = 1.0f;
			w.gearSurface = 1;
			w.gearTeeth = 2;
			w.gearCurve = UnityEngine.AnimationCurve.EaseInOut(0.0f, 0.5f, 0.2f, 0.5f);
			w.gearCurve.postWrapMode = UnityEngine.WrapMode.PingPong;
			LorvoNorUtil.MoveCurveKeyTangent(w.gearCurve, 0, 0.0f, 0.0f);
			LorvoNorUtil.MoveCurveKeyTangent(w.gearCurve, 1, 0.0f, 0.0f);
			LorvoNorUtil.AddCurveKey(w.gearCurve, 0.5f, 1.0f, 2.0f, 2.0f);
			w.twistAngle = 1080;
			tubeDataList.Add(w);
		}
	}
}

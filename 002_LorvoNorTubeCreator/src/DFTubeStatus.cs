/*
 * Holds the tube editor's working state as a serializable record: the selected preset index, play,
 * undo and preset-change flags, which sections are folded out, cached preset name lists and the
 * preview transform. It has no logic of its own; other code reads and writes the public fields
 * directly.
 */
using UnityEngine;

namespace LorvoNor.TubeCreator {
	//--------------------
	// DFTubeStatus
	//--------------------
	[System.Serializable]
	public class DFTubeStatus
	{
		//--------------------
		// public - serialize
		//--------------------
		public int preset;

		public bool isPlaying;
		public bool isUndoRedo;
		public bool isPresetChanged;
		public bool foldoutDivision = true;
		public bool foldoutShape = true;
		public bool foldoutBend = true;
		public bool foldoutTwist = true;
		public bool foldoutShift = true;
		public bool foldoutGear = true;
		public bool foldoutUV = true;
		public bool foldoutCollider = true;
		public bool foldoutColliderDivision = true;

		/// <summary>
		/// The rename window matches typed names against this array by index and uses the same
		/// index into tubeDataList, so its order must follow the preset list.
		/// </summary>
		public string[] presetNames;
		public GUIContent[] presetNamesContent;

		//--------------------
		// public - runtime
		//--------------------
		public int presetBak = -1;	// プリセットを変更したら入れるので前回値がわからないようにするためマイナス値

		//--------------------
		// public - runtime
		//--------------------
		public bool isPreview = true;

		public bool isEditStart = true;
		public Vector3 previewPos = new Vector3(0.0f, 0.0f, 0.0f);
		public Quaternion previewRot = new Quaternion(0.0f, 0.0f, 0.0f, 0.0f);
		public Vector3 previewScale = new Vector3(1.0f, 1.0f, 1.0f);

		//--------------------
		// public
		//--------------------
		//----------------------------------------
		public DFTubeStatus()
		{
		}
	}
}

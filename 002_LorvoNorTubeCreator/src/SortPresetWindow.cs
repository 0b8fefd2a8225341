/*
 * Lets the user drag presets into a new order and apply it to the owning window. The list is built
 * on the first draw from a copy of initList. OK swaps that list in as the window's preset list,
 * rebuilds the shape names and reselects the previously chosen preset by name. Cancel or losing
 * focus closes without changes.
 */
using UnityEngine;
using UnityEditor;
using UnityEditorInternal;
using System.Collections.Generic;

namespace LorvoNor.TubeCreator {
	sealed public class SortPresetWindow : EditorWindow {
		public DFTubeCreator appWindow;
		public DFTubeData[] initList;

		/// <summary>
		/// The ReorderableList reorders this list in place, and OK assigns it directly as the
		/// preset list.
		/// </summary>
		private List<DFTubeData> sortedList = new List<DFTubeData>();
		private ReorderableList reorderableList;

		private Vector2 scrollPosition = Vector2.zero;

		private void OnEnable()
		{
			titleContent.text = DFTubeConfig.appName;
		}

		//------------------------------------------------------------------
		/// <summary>
		/// Close window when lose focus
		/// </summary>
		private void OnLostFocus()
		{
			Close();
		}

		private void UpdateList()
		{
			sortedList.Clear();
			sortedList.AddRange(initList);
			reorderableList = new ReorderableList(sortedList, typeof(DFTubeData));
			reorderableList.displayAdd = false;
			reorderableList.displayRemove = false;
			reorderableList.drawHeaderCallback = (Rect rect) =>
			{
				EditorGUI.LabelField(rect, appWindow.appConfig.presetPath);
			};
			reorderableList.drawElementCallback = (Rect rect, int index, bool isActive, bool isFocused) =>
			{
				EditorGUI.LabelField(rect, DrawElementCallback((DFTubeData)reorderableList.list[index], index));
			};
		}

		private string DrawElementCallback(DFTubeData obj, int index)
		{
			return string.Format("{0}", obj.name);
		}

		void OnGUI()
		{
			// Built on first draw rather than in OnEnable, so it reads initList and appWindow as
			// set at that point.
			if (reorderableList == null) {
				UpdateList();
			}

			scrollPosition = EditorGUILayout.BeginScrollView(scrollPosition);
			{
				reorderableList.DoLayoutList();
			}
			EditorGUILayout.EndScrollView();

			// OK
			if (GUILayout.Button("OK")) {
				Undo.RecordObject(appWindow, "Sort Preset");
				// Read before the swap, because the stored index refers to the old order.
				string name = appWindow.appPreset.tubeDataList[appWindow.appStatus.preset].name;
				appWindow.appPreset.tubeDataList = sortedList;
                appWindow.MakeShapeNameList();
				// Stays 0 if no name matches; with duplicate names the first match wins.
				appWindow.appStatus.preset = 0;
				for (int i = 0; i < appWindow.appPreset.tubeDataList.Count; i++) {
					if (appWindow.appPreset.tubeDataList[i].name == name) {
						appWindow.appStatus.preset = i;
						appWindow.appStatus.presetBak = i;
						break;
					}
				}
				Close();
			}
			// Cancel
			if (GUILayout.Button("Cancel")) {
				Close();
			}
		}
	} // class SortPresetWindow
}

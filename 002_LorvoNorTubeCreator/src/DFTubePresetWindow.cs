/*
 * A small fixed-size editor dialog asks for a preset name and either saves the current shape as a
 * new preset (mode 0) or renames the selected one (mode 1); mode also picks the submit button's
 * label. If the typed name already exists, the window switches to a confirm state on the next
 * repaint. In that state, mode 0 can overwrite the existing entry and mode 1 only reports the
 * clash. Each completed action hands focus back to the owning window, and because losing focus
 * closes this window, that ends the dialog.
 */
using UnityEditor;
using UnityEngine;

namespace LorvoNor.TubeCreator {
	//--------------------
	// DFTubePresetWindow
	//--------------------
	public class DFTubePresetWindow : EditorWindow
	{
		//--------------------
		// private - const
		//--------------------
		private const int MAX_NAME_LENGTH = 256;

		//--------------------
		// public
		//--------------------
		public DFTubeCreator appWindow;
		/// <summary>
		/// Set when the typed name matches an existing preset. OnGUI then draws the confirm view
		/// instead of the name field, and Cancel, or OK in the rename notice, clears it to return
		/// to the name field.
		/// </summary>
		public bool isConfirm;
		public int mode;
		public string presetName = string.Empty;
		/// <summary>
		/// Index of the matching name in presetNames, or -1 when there is none. The overwrite path
		/// reuses it as the tubeDataList slot, so the two lists must line up.
		/// </summary>
		public int idx = -1;

		//--------------------
		// private
		//--------------------
		private string[] submitButton = {"Save", "Rename"};
		private string FOCUS_TEXT_NAME = "FOCUS_TEXT_NAME";

		//----------------------------------------
		private void OnEnable()
		{
			titleContent.text = DFTubeConfig.appName;
			maxSize = new Vector2(300, 100);
			minSize = new Vector2(300, 100);
		}

		//----------------------------------------
		private void OnDisable()
		{
		}

		//----------------------------------------
		private void OnLostFocus()
		{
			Close();
		}

		//----------------------------------------
		private void OnGUI()
		{
			EditorGUILayout.Space();

			if(isConfirm)
			{
				if(mode == 0)
				{
					EditorGUILayout.LabelField("'"+presetName+"' already exits.");
					EditorGUILayout.LabelField("Are you sure you want to overwrite?");
					EditorGUILayout.Space();
					if( GUILayout.Button("OK") )
					{
						Undo.RecordObject(appWindow, "Overwrite Preset");
						// Overwrites the entry found by name with a fresh copy of the current
						// shape, which keeps the name the user typed.
						DFTubeData tubeData = appWindow.appData.Get();
						tubeData.name = presetName;
						appWindow.appPreset.tubeDataList[idx] = tubeData;
						appWindow.appPreset.Save(appWindow.appConfig.presetPath);
						appWindow.Focus();
					}
					if( GUILayout.Button("Cancel") )
					{
						isConfirm = false;
						appWindow.Focus();
					}
				}
				else if(mode == 1)
				{
					EditorGUILayout.LabelField("'"+presetName+"' already exits.");
					EditorGUILayout.Space();
					if( GUILayout.Button("OK") )
					{
						isConfirm = false;
						appWindow.Focus();
					}
				}
			}
			else
			{
				EditorGUILayout.BeginHorizontal();
				EditorGUILayout.PrefixLabel("Preset Name");
				GUI.SetNextControlName(FOCUS_TEXT_NAME);
				presetName = EditorGUILayout.TextField(presetName);
				EditorGUILayout.EndHorizontal();
				EditorGUILayout.Space();
			
				if( GUILayout.Button(submitButton[mode]) )
				{
					// The name is trimmed and then cut to 256 characters, so "  Box " is stored as
					// "Box"; an empty or all-space name does nothing.
					presetName = presetName.Trim();
					if(presetName.Length > 0)
					{
						if(presetName.Length > MAX_NAME_LENGTH)
						{
							presetName = presetName.Remove(MAX_NAME_LENGTH);
						}

						idx = -1;
						for(int i=0;i<appWindow.appStatus.presetNames.Length;i++)
						{
							if(presetName == appWindow.appStatus.presetNames[i])
							{
								idx = i;
								break;
							}
						}

						if(mode == 1 && idx == appWindow.appStatus.preset)
						{
							// 自分以外に同名のものがなかったら現状維持と判断
							Close();			// ウインドウを閉じて戻る
						}

						if(idx >= 0)
						{
							// 同名のものがあるので上書き確認表示
							isConfirm = true;
						}
						else
						{
							if(mode == 0)	// Save
							{
								Undo.RecordObject(appWindow, "Save Preset");
								// 新しく保存
								DFTubeData tubeData = appWindow.appData.Get();
								tubeData.name = presetName;
								appWindow.appPreset.tubeDataList.Add(tubeData);
								appWindow.appPreset.Save(appWindow.appConfig.presetPath);

								// 一覧テーブルを修正
								appWindow.MakeShapeNameList();

								// 先頭に表示するためにここで設定
								appWindow.appStatus.preset = appWindow.appPreset.tubeDataList.Count-1;
							}
							else if(mode == 1)	// Rename
							{
								Undo.RecordObject(appWindow, "Rename Preset");
								appWindow.appPreset.tubeDataList[appWindow.appStatus.preset].name = presetName;
								appWindow.appPreset.Save(appWindow.appConfig.presetPath);

								// 一覧テーブルを修正
								appWindow.MakeShapeNameList();
							}

							// Set after both new saves and renames so the owning window knows the
							// preset list changed.
							appWindow.appStatus.isPresetChanged = true;
							appWindow.Focus();
						}
					}
				}

				if( GUILayout.Button("Cancel") )
				{
					Close();
				}

				// Called on every repaint so keyboard focus stays in the name field and the user
				// can type at once.
				EditorGUI.FocusTextInControl(FOCUS_TEXT_NAME);
			}
		}
	}
}

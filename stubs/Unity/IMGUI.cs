// Stands in for Unity's immediate-mode GUI (UnityEngine, UnityEditor, UnityEditorInternal). Each
// pass that the host runs (EditorHost.Draw) records the window as text, a line a control, and
// hands each control what the host queued for its label: a click, a value, a popup choice.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

namespace UnityEngine
{
	public class GUIContent
	{
		[SerializeField] private string m_Text = string.Empty;
		[SerializeField] private string m_Tooltip = string.Empty;

		public GUIContent()
		{
		}

		public GUIContent(string text) : this(text, string.Empty)
		{
		}

		public GUIContent(string text, string tooltip)
		{
			m_Text = text;
			m_Tooltip = tooltip;
		}

		public string text { get { return m_Text; } set { m_Text = value; } }
	}

	public class GUIStyle
	{
	}

	public sealed class GUILayoutOption
	{
	}

	public static class GUI
	{
		/// <summary>
		/// Names nothing in this stub, so FocusTextInControl has no control to find; in Unity the
		/// name lets the focus calls reach the next control.
		/// </summary>
		public static void SetNextControlName(string name) { }
	}

	public static class GUILayout
	{
		public static bool Button(string text, params GUILayoutOption[] options) { return IMGUI.Button(text); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return IMGUI.Button(text); }
		public static void FlexibleSpace() { }
		/// <summary>
		/// The option carries no size and every layout option is ignored here, whereas Unity sizes
		/// the control by it.
		/// </summary>
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
	}

	// The pass being recorded.
	internal static class IMGUI
	{
		private static StringBuilder text = new StringBuilder();
		private static readonly Dictionary<string, int> seen = new Dictionary<string, int>();
		private static readonly List<KeyValuePair<string, object>> actions = new List<KeyValuePair<string, object>>();
		private static readonly Stack<bool> disabledGroups = new Stack<bool>();
		private static readonly Stack<bool> changeChecks = new Stack<bool>();
		internal static string prefixLabel;
		internal static bool changed;
		internal static int indentLevel;

		internal static void Queue(string key, object value) { actions.Add(new KeyValuePair<string, object>(key, value)); }

		internal static void Begin()
		{
			text = new StringBuilder();
			seen.Clear();
			disabledGroups.Clear();
			changeChecks.Clear();
			prefixLabel = null;
			changed = false;
			indentLevel = 0;
		}

		// What was queued and found no control, or only a disabled one, is dropped and said.
		internal static string End()
		{
			foreach (KeyValuePair<string, object> a in actions) {
				text.Append("(not taken: " + a.Key + ")\n");
			}
			actions.Clear();
			return text.ToString();
		}

		internal static bool Disabled { get { return disabledGroups.Contains(true); } }
		internal static void BeginDisabled(bool disabled) { disabledGroups.Push(disabled); }
		internal static void EndDisabled() { disabledGroups.Pop(); }

		internal static void BeginChangeCheck()
		{
			changeChecks.Push(changed);
			changed = false;
		}

		internal static bool EndChangeCheck()
		{
			bool result = changed;
			changed = changeChecks.Pop() || result;
			return result;
		}

		internal static void Line(string line)
		{
			text.Append(new string(' ', 2 * indentLevel)).Append(line).Append('\n');
		}

		// The nth control of the same label in a pass is reached as "label#n".
		private static string Key(string label, out string shown)
		{
			shown = label;
			int n = seen.TryGetValue(label, out int c) ? c + 1 : 1;
			seen[label] = n;
			return n == 1 ? label : label + "#" + n;
		}

		internal static bool Take(string key, out object value)
		{
			value = null;
			int i = Disabled ? -1 : actions.FindIndex(a => a.Key == key);
			if (i < 0) {
				return false;
			}
			value = actions[i].Value;
			actions.RemoveAt(i);
			changed = true;
			return true;
		}

		internal static bool Button(string label)
		{
			string key = Key(label, out string shown);
			Line("[" + shown + "]" + (Disabled ? " (disabled)" : string.Empty));
			return Take(key, out object v);
		}

		// A control without a label takes the PrefixLabel before it, else the name of its kind.
		internal static T Field<T>(string label, string kind, T value, Func<object, T> convert, Func<T, string> show)
		{
			if (string.IsNullOrEmpty(label)) {
				label = prefixLabel ?? kind;
			}
			string key = Key(label, out string shown);
			if (Take(key, out object v)) {
				value = convert(v);
			}
			Line(shown + ": " + show(value) + (Disabled ? " (disabled)" : string.Empty));
			return value;
		}

		internal static T Field<T>(string label, string kind, T value)
		{
			return Field(label, kind, value, v => v is IConvertible && typeof(T).IsPrimitive ? (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture) : (T)v, t => Format(t));
		}

		internal static int Popup(string label, int selected, string[] options)
		{
			return Field(label, "Popup", selected, v => v is string s ? Array.IndexOf(options, s) : Convert.ToInt32(v),
				i => i >= 0 && i < options.Length ? options[i] : string.Empty);
		}

		internal static string Format(object v)
		{
			switch (v) {
				case null:
					return "None";
				case float f:
					return f.ToString(CultureInfo.InvariantCulture);
				case string s:
					return "\"" + s + "\"";
				case Object o:
					return o.name;
				case AnimationCurve c:
					return string.Join(" ", c.keys.Select(k => "(" + Format(k.time) + ", " + Format(k.value) + ")")) + " " + c.preWrapMode + "/" + c.postWrapMode;
				default:
					return v.ToString();
			}
		}
	}
}

namespace UnityEditor
{
	public static class EditorStyles
	{
		public static readonly GUIStyle miniButtonLeft = new GUIStyle();
		public static readonly GUIStyle miniButtonRight = new GUIStyle();
	}

	public static class EditorGUIUtility
	{
		public const float singleLineHeight = 18f;
	}

	public static class EditorGUI
	{
		public static int indentLevel { get { return IMGUI.indentLevel; } set { IMGUI.indentLevel = value; } }

		public static void BeginChangeCheck() { IMGUI.BeginChangeCheck(); }
		public static bool EndChangeCheck() { return IMGUI.EndChangeCheck(); }
		public static void BeginDisabledGroup(bool disabled) { IMGUI.BeginDisabled(disabled); }
		public static void EndDisabledGroup() { IMGUI.EndDisabled(); }
		/// <summary>
		/// Moves no focus in this stub; Unity gives keyboard focus to the text field named by
		/// GUI.SetNextControlName.
		/// </summary>
		public static void FocusTextInControl(string name) { }
		public static void LabelField(Rect position, string label) { IMGUI.Line(label); }
	}

	public static class EditorGUILayout
	{
		public static void Space() { }
		public static void LabelField(string label, params GUILayoutOption[] options) { IMGUI.Line(label); }
		/// <summary>
		/// Unlike Unity, the label is not drawn as a line of its own, and it is kept for every
		/// unlabelled control until EndHorizontal, not just for the next one.
		/// </summary>
		public static void PrefixLabel(string label) { IMGUI.prefixLabel = label; }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { IMGUI.prefixLabel = null; }
		/// <summary>
		/// Returns the position unchanged because there is no scrolling here, while Unity returns
		/// the position the user scrolled to.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }

		public static bool Foldout(bool foldout, string content)
		{
			return IMGUI.Field(content, "Foldout", foldout, v => (bool)v, b => b ? "open" : "closed");
		}

		public static string TextField(string text, params GUILayoutOption[] options) { return IMGUI.Field(string.Empty, "Text", text); }
		public static float FloatField(string label, float value, params GUILayoutOption[] options) { return IMGUI.Field(label, "Float", value); }
		public static float FloatField(float value, params GUILayoutOption[] options) { return IMGUI.Field(string.Empty, "Float", value); }
		public static int IntField(string label, int value, params GUILayoutOption[] options) { return IMGUI.Field(label, "Int", value); }
		public static bool Toggle(string label, bool value, params GUILayoutOption[] options) { return IMGUI.Field(label, "Toggle", value); }
		public static bool ToggleLeft(string label, bool value, params GUILayoutOption[] options) { return IMGUI.Field(label, "Toggle", value); }
		public static Vector3 Vector3Field(string label, Vector3 value, params GUILayoutOption[] options) { return IMGUI.Field(label, "Vector3", value); }

		public static int IntSlider(string label, int value, int leftValue, int rightValue, params GUILayoutOption[] options)
		{
			return Math.Clamp(IMGUI.Field(label, "Slider", value), leftValue, rightValue);
		}

		public static float Slider(string label, float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			return Mathf.Clamp(IMGUI.Field(label, "Slider", value), leftValue, rightValue);
		}

		public static void MinMaxSlider(ref float minValue, ref float maxValue, float minLimit, float maxLimit, params GUILayoutOption[] options)
		{
			Vector2 v = IMGUI.Field(string.Empty, "MinMax", new Vector2(minValue, maxValue), o => (Vector2)o, r => IMGUI.Format(r.x) + " .. " + IMGUI.Format(r.y));
			minValue = Mathf.Clamp(v.x, minLimit, maxLimit);
			maxValue = Mathf.Clamp(v.y, minValue, maxLimit);
		}

		public static int Popup(string label, int selectedIndex, string[] displayedOptions, params GUILayoutOption[] options)
		{
			return IMGUI.Popup(label, selectedIndex, displayedOptions);
		}

		public static int Popup(GUIContent label, int selectedIndex, GUIContent[] displayedOptions, params GUILayoutOption[] options)
		{
			return IMGUI.Popup(label.text, selectedIndex, displayedOptions.Select(o => o.text).ToArray());
		}

		// Bit i of the mask stands for option i.
		public static int MaskField(string label, int mask, string[] displayedOptions, params GUILayoutOption[] options)
		{
			return IMGUI.Field(label, "Mask", mask, v => Convert.ToInt32(v),
				m => string.Join(", ", displayedOptions.Where((o, i) => (m & (1 << i)) != 0)) is string s && s.Length > 0 ? s : "Nothing");
		}

		public static AnimationCurve CurveField(AnimationCurve value, Color color, Rect ranges, params GUILayoutOption[] options)
		{
			return IMGUI.Field(string.Empty, "Curve", value);
		}

		public static AnimationCurve CurveField(string label, AnimationCurve value, Color color, Rect ranges, params GUILayoutOption[] options)
		{
			return IMGUI.Field(label, "Curve", value);
		}

		public static UnityEngine.Object ObjectField(string label, UnityEngine.Object obj, Type objType, bool allowSceneObjects, params GUILayoutOption[] options)
		{
			// objType and allowSceneObjects are ignored, so any queued object is taken; Unity's
			// field accepts only objects of that type, and scene objects only when they are
			// allowed.
			return IMGUI.Field(label, "Object", obj);
		}
	}
}

namespace UnityEditorInternal
{
	public class ReorderableList
	{
		public delegate void HeaderCallbackDelegate(Rect rect);
		public delegate void ElementCallbackDelegate(Rect rect, int index, bool isActive, bool isFocused);

		public HeaderCallbackDelegate drawHeaderCallback;
		public ElementCallbackDelegate drawElementCallback;
		public bool displayAdd = true;
		public bool displayRemove = true;

		public ReorderableList(IList elements, Type elementType)
		{
			list = elements;
		}

		public IList list { get; set; }

		// A move that the host queued (EditorHost.Drag) is made first, as a drag does.
		public void DoLayoutList()
		{
			if (IMGUI.Take(UnityEditor.EditorHost.DRAG, out object move)) {
				var (from, to) = ((int, int))move;
				object element = list[from];
				list.RemoveAt(from);
				list.Insert(to, element);
			}
			drawHeaderCallback?.Invoke(new Rect());
			IMGUI.indentLevel++;
			for (int i = 0; i < list.Count; i++) {
				drawElementCallback?.Invoke(new Rect(), i, false, false);
			}
			IMGUI.indentLevel--;
		}
	}
}

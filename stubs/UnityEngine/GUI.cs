// Stand-in for the Unity engine (UnityEngine), which can't be had here: immediate-mode GUI with no
// renderer. Each control drawn adds a line to Engine.drawn; the control that the host names is
// tapped.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		public static Matrix4x4 matrix;
		public static GUISkin skin;
		public static bool enabled = true;
		public static bool changed;

		public static void Label(Rect position, string text, GUIStyle style)
		{
			Draw(text, style.name, "");
		}

		public static void Label(Rect position, GUIContent content, GUIStyle style)
		{
			Draw(content.text, style.name, "");
		}

		public static void DrawTexture(Rect position, Texture2D image)
		{
			Draw("", image.name, "");
		}

		// The line is the text, or the style's or texture's name in brackets where there is none.
		internal static void Draw(string text, string name, string state)
		{
			Engine.drawn.Add((text != "" ? text : "[" + name + "]") + state);
		}

		internal static bool Tapped(string text, GUIStyle style)
		{
			return enabled && Engine.tapped == (text != "" ? text : style.name);
		}
	}

	public static class GUILayout
	{
		public static void Label(string text, GUIStyle style)
		{
			GUI.Draw(text, style.name, "");
		}

		public static bool Button(string text, GUIStyle style)
		{
			GUI.Draw(text, style.name, "");
			return GUI.Tapped(text, style);
		}

		public static bool Toggle(bool value, string text, GUIStyle style)
		{
			if (GUI.Tapped(text, style))
			{
				value = !value;
				GUI.changed = true;
			}
			GUI.Draw(text, style.name, value ? " (on)" : " (off)");
			return value;
		}

		static int areas;

		public static void BeginArea(Rect screenRect)
		{
			areas++;
		}

		// Like the engine, an area can't be ended before it is begun.
		public static void EndArea()
		{
			if (areas == 0)
				throw new InvalidOperationException("GUILayout.EndArea was called with no area begun.");
			areas--;
		}

		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }
		public static void BeginVertical() { }
		public static void EndVertical() { }
		public static void EndScrollView() { }

		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options)
		{
			return scrollPosition;
		}

		public static GUILayoutOption Width(float width)
		{
			return new GUILayoutOption();
		}
	}

	public class GUILayoutOption
	{
	}

	// A blank placeholder skin: each style is made, blank, on first ask.
	public class GUISkin : Object
	{
		readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

		public GUIStyle GetStyle(string styleName)
		{
			if (!styles.ContainsKey(styleName))
				styles.Add(styleName, new GUIStyle { name = styleName });
			return styles[styleName];
		}
	}

	public class GUIStyle
	{
		public string name;
		public Vector2 contentOffset;
		public float fixedWidth;
	}

	public class GUIContent
	{
		public static readonly GUIContent none = new GUIContent();
		public string text = "";
	}
}

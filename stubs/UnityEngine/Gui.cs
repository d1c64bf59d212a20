// A plain stand-in for the Unity engine's scripting API: the immediate-mode GUI (GUI, GUISkin,
// GUIStyle). Controls are recorded for the console device's "show"; a button takes the frame's touch.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public static class GUI
	{
		public delegate void WindowFunction(int id);

		internal class Control
		{
			public string szKind;
			public Rect rRect;
			public string szText;
			public string szBackground;
			public bool bEnabled;
		}

		private struct Group
		{
			public Vector2 v2Origin;
			public Rect rClip;
		}

		internal static List<Control> lDrawn = new List<Control>();
		private static GUISkin gsDefault = new GUISkin();
		private static GUISkin gsCurrent;
		private static Stack<Group> sGroups = new Stack<Group>();
		private static bool bTouchUsed;

		public static bool enabled { get; set; } = true;

		// Setting null gives the default skin back.
		public static GUISkin skin { get { return (object)gsCurrent == null ? gsDefault : gsCurrent; } set { gsCurrent = value; } }

		// A fresh launch: a new default skin and nothing drawn.
		internal static void Reset()
		{
			gsDefault = new GUISkin();
			BeginFrame();
			BeginScript();
		}

		internal static void BeginFrame()
		{
			lDrawn.Clear();
			bTouchUsed = false;
		}

		// Each script's OnGUI starts with the default skin, enabled controls and no group.
		internal static void BeginScript()
		{
			gsCurrent = null;
			enabled = true;
			sGroups.Clear();
		}

		private static Rect Clip { get { return sGroups.Count > 0 ? sGroups.Peek().rClip : new Rect(0, 0, Screen.width, Screen.height); } }

		// The rect in screen coordinates, for one given relative to the current group or window.
		private static Rect Absolute(Rect rRelative)
		{
			Vector2 v2Origin = sGroups.Count > 0 ? sGroups.Peek().v2Origin : new Vector2(0, 0);
			return new Rect(v2Origin.x + rRelative.x, v2Origin.y + rRelative.y, rRelative.width, rRelative.height);
		}

		private static Rect Record(string szKind, Rect rRelative, string szText, GUIStyle gsStyle)
		{
			Rect rAbsolute = Absolute(rRelative);
			Rect rClip = Clip;
			if (rAbsolute.x < rClip.x + rClip.width && rAbsolute.x + rAbsolute.width > rClip.x && rAbsolute.y < rClip.y + rClip.height && rAbsolute.y + rAbsolute.height > rClip.y)
			{
				Texture2D ttBackground = (object)gsStyle == null ? null : gsStyle.normal.background;
				lDrawn.Add(new Control { szKind = szKind, rRect = rAbsolute, szText = szText ?? "", szBackground = (object)ttBackground == null ? null : ttBackground.name, bEnabled = enabled });
			}
			return rAbsolute;
		}

		private static Rect Intersect(Rect rA, Rect rB)
		{
			float fX = System.Math.Max(rA.x, rB.x);
			float fY = System.Math.Max(rA.y, rB.y);
			float fRight = System.Math.Min(rA.x + rA.width, rB.x + rB.width);
			float fBottom = System.Math.Min(rA.y + rA.height, rB.y + rB.height);
			return new Rect(fX, fY, System.Math.Max(0, fRight - fX), System.Math.Max(0, fBottom - fY));
		}

		public static void Box(Rect position, string text)
		{
			Record("Box", position, text, skin.box);
		}

		public static bool Button(Rect position, string text)
		{
			return Hit(Record("Button", position, text, skin.button));
		}

		public static bool Button(Rect position, Texture image)
		{
			return Hit(Record("Button", position, (object)image == null ? "" : "[" + image.name + "]", skin.button));
		}

		// True when this frame's touch falls in the rect (and its groups) and no earlier control took it.
		private static bool Hit(Rect rAbsolute)
		{
			if (!Runtime.bTouch || bTouchUsed || !enabled)
			{
				return false;
			}
			Vector2 v2Touch = new Vector2(Runtime.v3Mouse.x, Screen.height - Runtime.v3Mouse.y);
			if (!rAbsolute.Contains(v2Touch) || !Clip.Contains(v2Touch))
			{
				return false;
			}
			bTouchUsed = true;
			return true;
		}

		public static float VerticalScrollbar(Rect position, float value, float size, float topValue, float bottomValue)
		{
			Record("VerticalScrollbar", position, value.ToString("0.##", CultureInfo.InvariantCulture), null);
			return value;
		}

		// The function draws with rects relative to the window, as inside a group.
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			Record("Window", clientRect, text, null);
			BeginGroup(clientRect);
			try
			{
				func(id);
			}
			finally
			{
				EndGroup();
			}
			return clientRect;
		}

		public static void BeginGroup(Rect position)
		{
			Rect rAbsolute = Absolute(position);
			sGroups.Push(new Group { v2Origin = new Vector2(rAbsolute.x, rAbsolute.y), rClip = Intersect(Clip, rAbsolute) });
		}

		public static void EndGroup()
		{
			if (sGroups.Count > 0)
			{
				sGroups.Pop();
			}
		}
	}

	public class GUISkin : Object
	{
		public GUIStyle box { get; set; } = new GUIStyle();
		public GUIStyle button { get; set; } = new GUIStyle();
	}

	public class GUIStyle
	{
		public TextAnchor alignment { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public bool wordWrap { get; set; }
		public Font font { get; set; }
	}

	public class GUIStyleState
	{
		public Texture2D background { get; set; }
		public Color textColor { get; set; } = Color.black;
	}
}

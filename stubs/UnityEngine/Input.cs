// Stand-in for Unity's Input, Time, LayerMask and GUILayout. The host sets this frame's input and time in the
// public fields; GUILayout prints to standard output, a horizontal group on one line.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		UpArrow,
		DownArrow,
		RightArrow,
		LeftArrow,
		PageDown,
	}
	
	public static class Input
	{
		// Set by the host before a frame. The keys released and the button press last one frame:
		// the player loop clears them after it.
		public static List<KeyCode> keysUp = new List<KeyCode>();
		public static List<KeyCode> keysHeld = new List<KeyCode>();
		public static bool mouseButtonDown;
		public static bool mouseButtonHeld;
		public static Vector3 mousePosition;
		public static int touchCount;
		public static bool simulateMouseWithTouches;
		
		public static bool GetKeyUp(KeyCode key)
		{
			return keysUp.Contains(key);
		}
		
		public static bool GetKey(KeyCode key)
		{
			return keysHeld.Contains(key);
		}
		
		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && mouseButtonDown;
		}
		
		public static bool GetMouseButton(int button)
		{
			return button == 0 && mouseButtonHeld;
		}
	}
	
	public static class Time
	{
		public static float deltaTime = 1f / 60f;
	}
	
	public static class LayerMask
	{
		static List<string> layers = new List<string>();
		
		/// <summary>
		/// Each layer name gets its own user layer, from 8 up.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			if (!layers.Contains(layerName))
			{
				layers.Add(layerName);
			}
			return 8 + layers.IndexOf(layerName);
		}
	}
	
	public static class GUILayout
	{
		// Set by the host before a GUI pass: what was typed into the text fields, in the order they
		// are drawn, and the text of the button clicked. The pass clears them.
		public static List<string> typed = new List<string>();
		public static string clicked;
		
		static int fieldIndex;
		static string line;
		
		static void Draw(string text)
		{
			if (line == null)
			{
				Console.WriteLine(text);
			}
			else
			{
				line += text + " ";
			}
		}
		
		internal static void EndPass()
		{
			EndHorizontal();
			typed.Clear();
			clicked = null;
			fieldIndex = 0;
		}
		
		public static void Label(string text)
		{
			Draw(text);
		}
		
		public static string TextField(string text)
		{
			if (fieldIndex < typed.Count)
			{
				text = typed[fieldIndex];
			}
			fieldIndex++;
			Draw("[" + text + "]");
			return text;
		}
		
		public static bool Button(string text)
		{
			Draw("<" + text + ">");
			return text == clicked;
		}
		
		public static void BeginHorizontal()
		{
			EndHorizontal();
			line = string.Empty;
		}
		
		public static void EndHorizontal()
		{
			if (line != null)
			{
				Console.WriteLine(line.TrimEnd());
			}
			line = null;
		}
	}
}

// Stand-in for the host's side of Unity's player loop: the host calls RunFrame once a frame, RunGUI for a GUI
// pass and Quit to end; Unity's messages (Awake, Start, Update, OnGUI, ...) are called by name.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		internal static List<KeyValuePair<MonoBehaviour, IEnumerator>> coroutines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();
		
		internal static void Call(MonoBehaviour behaviour, string message, params object[] args)
		{
			MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null)
			{
				method.Invoke(behaviour, args);
			}
		}
		
		static List<MonoBehaviour> Live()
		{
			List<MonoBehaviour> live = new List<MonoBehaviour>();
			foreach (GameObject go in GameObject.all.ToArray())
			{
				if (go.activeInHierarchy)
				{
					foreach (Component c in go.components)
					{
						if (c is MonoBehaviour)
							live.Add((MonoBehaviour)c);
					}
				}
			}
			return live;
		}
		
		/// <summary>
		/// Sends a message to every live behaviour of an active object, as Unity sends OnApplicationFocus.
		/// </summary>
		public static void Send(string message, params object[] args)
		{
			foreach (MonoBehaviour b in Live())
			{
				Call(b, message, args);
			}
		}
		
		/// <summary>
		/// One frame: Start before a behaviour's first Update, Update, one step of each coroutine
		/// that was running before the frame, then this frame's input cleared and the destroys done.
		/// </summary>
		public static void RunFrame()
		{
			List<KeyValuePair<MonoBehaviour, IEnumerator>> stepping = new List<KeyValuePair<MonoBehaviour, IEnumerator>>(coroutines);
			foreach (MonoBehaviour b in Live())
			{
				if (!b.started)
				{
					b.started = true;
					Call(b, "Start");
				}
				Call(b, "Update");
			}
			foreach (KeyValuePair<MonoBehaviour, IEnumerator> routine in stepping)
			{
				if (routine.Key == null || !routine.Value.MoveNext())
				{
					coroutines.Remove(routine);
				}
			}
			Input.keysUp.Clear();
			Input.mouseButtonDown = false;
			Object.DestroyQueued();
		}
		
		public static void RunGUI()
		{
			Send("OnGUI");
			GUILayout.EndPass();
		}
		
		/// <summary>
		/// OnApplicationQuit, then every object destroyed and the prefs saved.
		/// </summary>
		public static void Quit()
		{
			Send("OnApplicationQuit");
			foreach (GameObject go in GameObject.all.ToArray())
			{
				Object.DestroyNow(go);
			}
			coroutines.Clear();
			PlayerPrefs.Save();
		}
	}
}

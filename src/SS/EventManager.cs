using UnityEngine;
using System.Collections.Generic;

namespace SS
{
	public delegate void EventListener(string eventID, UnityEngine.Object origSrc,
	                                   bool paramBool, string paramString, ref object paramRef, params object[] paramExtra);
	
	/// <summary>
	/// The event hub the game, its screens and its tiles talk through. Listeners are kept by event
	/// id in the order they were added.
	/// </summary>
	public static class EventManager {
		
		static Dictionary<string, List<EventListener>> listeners = new Dictionary<string, List<EventListener>>();
		
		public static void AddEventListener(string eventID, EventListener listener)
		{
			if (!listeners.ContainsKey(eventID))
			{
				listeners.Add(eventID, new List<EventListener>());
			}
			
			listeners[eventID].Add(listener);
		}
		
		// Removing a listener that was never added does nothing.
		public static void RemoveEventListener(string eventID, EventListener listener)
		{
			if (listeners.ContainsKey(eventID))
			{
				listeners[eventID].Remove(listener);
			}
		}
		
		public static void Broadcast(string eventID, UnityEngine.Object origSrc,
		                             bool paramBool, string paramString, ref object paramRef, params object[] paramExtra)
		{
			Send(null, eventID, origSrc, paramBool, paramString, ref paramRef, paramExtra);
		}
		
		/// <summary>
		/// Like Broadcast, but only the listeners that belong to a component of target hear it.
		/// </summary>
		public static void SendObjectEvent(GameObject target, string eventID, UnityEngine.Object origSrc,
		                                   bool paramBool, string paramString, ref object paramRef, params object[] paramExtra)
		{
			if (target != null)
			{
				Send(target, eventID, origSrc, paramBool, paramString, ref paramRef, paramExtra);
			}
		}
		
		static void Send(GameObject target, string eventID, UnityEngine.Object origSrc,
		                 bool paramBool, string paramString, ref object paramRef, object[] paramExtra)
		{
			if (!listeners.ContainsKey(eventID))
				return;
			
			// A copy, so a listener may add or remove listeners while it is called.
			foreach (EventListener listener in listeners[eventID].ToArray())
			{
				Component owner = listener.Target as Component;
				
				if (target == null || (owner != null && owner.gameObject == target))
				{
					listener(eventID, origSrc, paramBool, paramString, ref paramRef, paramExtra);
				}
			}
		}
	}
}

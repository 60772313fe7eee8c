using UnityEngine;
using System.Collections.Generic;
using Xunit;

public class EventManagerTests
{
	[Fact]
	public void BroadcastCallsListenersInOrderWithTheSameRefUntilRemoved()
	{
		List<string> calls = new List<string>();
		SS.EventListener first = delegate(string eventID, Object origSrc, bool paramBool, string paramString, ref object paramRef, object[] paramExtra)
		{
			calls.Add("first " + paramString);
			// Send passes the same paramRef by reference to each listener, so second and the
			// caller both see this value.
			paramRef = "from first";
		};
		SS.EventListener second = delegate(string eventID, Object origSrc, bool paramBool, string paramString, ref object paramRef, object[] paramExtra)
		{
			calls.Add("second " + paramRef);
		};
		SS.EventManager.AddEventListener("Test", first);
		SS.EventManager.AddEventListener("Test", second);
		SS.EventManager.RemoveEventListener("Other", first);
		
		object objRef = null;
		SS.EventManager.Broadcast("Test", null, true, "hello", ref objRef);
		Assert.Equal(new string[] { "first hello", "second from first" }, calls);
		Assert.Equal("from first", objRef);
		
		SS.EventManager.RemoveEventListener("Test", first);
		SS.EventManager.Broadcast("Test", null, true, null, ref objRef);
		SS.EventManager.Broadcast("Nobody", null, true, null, ref objRef);
		SS.EventManager.RemoveEventListener("Test", second);
		// Three calls: two from the first broadcast, one from second alone, none for Nobody;
		// removing second keeps it from hearing Test in later tests.
		Assert.Equal(3, calls.Count);
	}
	
	[Fact]
	public void SSFontColorAppliesItsColourEveryFrame()
	{
		GameObject label = new GameObject("Label", typeof(MeshRenderer), typeof(SSFontColor));
		SSFontColor font = label.GetComponent<SSFontColor>();
		font.color = new Color(1, 0, 0, 1);
		PlayerLoop.RunFrame();
		Assert.Equal(1, label.GetComponent<MeshRenderer>().material.color.r);
		
		font.color = new Color(0, 1, 0, 1);
		PlayerLoop.RunFrame();
		Assert.Equal(0, label.GetComponent<MeshRenderer>().material.color.r);
		// Quit destroys every object, so this label is gone before the next test runs.
		PlayerLoop.Quit();
	}
}

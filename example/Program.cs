// The host's part, which Unity plays for the game: the scene the Inspector would wire (blank placeholder art),
// the frame loop, typed commands turned into keys, swipes and UI-button events, and the debug overlay as text.
using UnityEngine;
using System;
using System.Collections.Generic;

public class Program
{
	const string Usage = "commands: slider QX QY | start | reset | continue | left | right | up | down | swipe DX DY | auto | resize W H | wait S | quit";
	
	static Dictionary<string, bool> shown = new Dictionary<string, bool>();
	
	/// <summary>
	/// The scene: a camera, the game with its sliders, preview spot, background cell and tile
	/// templates for 2 to 2048, each with a child showing its value.
	/// </summary>
	public static Game2048 BuildScene()
	{
		new GameObject("Main Camera", typeof(Camera));
		
		Game2048 game = Game2048.instance;
		game.showDebug = true;
		game.sliderX = new GameObject("SliderX").AddComponent<Slider3D>();
		game.sliderY = new GameObject("SliderY").AddComponent<Slider3D>();
		game.targetDisplay = new GameObject("TargetDisplay").transform;
		game.bgTemplate = new GameObject("BG", typeof(MeshRenderer));
		
		game.elementArray = new GameObject[11];
		for (int i = 0; i < game.elementArray.Length; i++)
		{
			GameObject tile = new GameObject("Tile" + (2 << i), typeof(MeshRenderer));
			GameObject label = new GameObject("Text", typeof(TextMesh), typeof(MeshRenderer), typeof(SSFontColor));
			label.GetComponent<TextMesh>().text = (2 << i).ToString();
			label.transform.parent = tile.transform;
			game.elementArray[i] = tile;
		}
		return game;
	}
	
	public static void Frames(float seconds)
	{
		for (float t = 0; t < seconds; t += Time.deltaTime)
		{
			PlayerLoop.RunFrame();
		}
	}
	
	/// <summary>
	/// The mouse pressed on one frame, dragged by dx, dy screen pixels over four, then released.
	/// </summary>
	public static void Swipe(float dx, float dy)
	{
		Input.mousePosition = new Vector3(400, 300, 0);
		Input.mouseButtonDown = Input.mouseButtonHeld = true;
		for (int i = 0; i < 5; i++)
		{
			PlayerLoop.RunFrame();
			Input.mousePosition = Input.mousePosition + new Vector3(dx / 4, dy / 4, 0);
		}
		Input.mouseButtonHeld = false;
	}
	
	public static void Click(string eventID)
	{
		object objRef = null;
		SS.EventManager.Broadcast(eventID, null, true, null, ref objRef);
	}
	
	// Prints what the scene's panels and sounds would show, when it changes.
	static void OnSceneEvent(string eventID, UnityEngine.Object origSrc,
	                         bool paramBool, string paramString, ref object paramRef, params object[] paramExtra)
	{
		bool last;
		if (eventID.StartsWith("Sound") || !shown.TryGetValue(eventID, out last) || last != paramBool)
		{
			Console.WriteLine("> " + eventID + " " + paramBool);
		}
		shown[eventID] = paramBool;
	}
	
	public static void Main(string[] args)
	{
		PlayerPrefs.Load(args.Length > 0 ? args[0] : "playerprefs.txt");
		foreach (string eventID in new string[] { "Activate-PanelSetting", "Activate-YouLose", "Enable-Continue", "Sound1", "Sound2", "Sound3", "Sound4" })
		{
			SS.EventManager.AddEventListener(eventID, OnSceneEvent);
		}
		
		Game2048 game = BuildScene();
		Console.WriteLine(Usage);
		
		string line = "wait 0.5";
		while (line != null && line.Trim() != "quit")
		{
			string[] words = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			string command = words.Length > 0 ? words[0] : "";
			float a = 0;
			float b = 0;
			bool numbers = words.Length == 3 && float.TryParse(words[1], out a) && float.TryParse(words[2], out b);
			float seconds = 0.5f;
			
			if (command == "slider" && numbers && shown["Activate-PanelSetting"])
			{
				game.sliderX.SetQuantizationValue((int)a);
				game.sliderY.SetQuantizationValue((int)b);
			}
			else if (command == "start" || command == "reset" || command == "continue")
			{
				Click("Game2048-" + char.ToUpper(command[0]) + command.Substring(1));
			}
			else if (command == "left" || command == "right" || command == "up" || command == "down")
			{
				Input.keysUp.Add((KeyCode)Enum.Parse(typeof(KeyCode), char.ToUpper(command[0]) + command.Substring(1) + "Arrow"));
			}
			else if (command == "swipe" && numbers)
			{
				Swipe(a, b);
			}
			else if (command == "auto")
			{
				Input.keysHeld.Add(KeyCode.PageDown);
				PlayerLoop.RunFrame();
				Input.keysHeld.Clear();
			}
			else if (command == "resize" && numbers)
			{
				GUILayout.typed.Add(words[1]);
				GUILayout.typed.Add(words[2]);
				GUILayout.clicked = "Reset";
				PlayerLoop.RunGUI();
			}
			else if (command == "wait" && words.Length == 2 && float.TryParse(words[1], out seconds))
			{
			}
			else if (command == "slider" && numbers)
			{
				Console.WriteLine("the sliders are on the settings panel, which is hidden");
			}
			else
			{
				Console.WriteLine(Usage);
			}
			
			Frames(seconds);
			Console.WriteLine("----");
			PlayerLoop.RunGUI();
			line = Console.ReadLine();
		}
		
		PlayerLoop.Quit();
	}
}

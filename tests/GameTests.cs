using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

// The engine stand-in, the event hub and Game2048.instance are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays the scene of example/ through the stand-in's player loop. A known 4x4 board is
/// given as a save record (cells column by column, index x * 4 + y) and Game2048-Continue.
/// </summary>
public class GameTests : IDisposable
{
	static string[] heardIDs = { "Activate-PanelSetting", "Activate-YouLose", "Enable-Continue", "SetCurrScore", "SetHighscore", "Sound1", "Sound2", "Sound3" };
	
	Game2048 game;
	List<string> heard = new List<string>();
	
	public GameTests()
	{
		PlayerPrefs.Load(null);
		foreach (string eventID in heardIDs)
		{
			SS.EventManager.AddEventListener(eventID, Hear);
		}
		game = Program.BuildScene();
		PlayerLoop.RunFrame();
	}
	
	public void Dispose()
	{
		foreach (string eventID in heardIDs)
		{
			SS.EventManager.RemoveEventListener(eventID, Hear);
		}
		PlayerLoop.Quit();
		PlayerPrefs.Load(null);
	}
	
	void Hear(string eventID, UnityEngine.Object origSrc, bool paramBool, string paramString, ref object paramRef, params object[] paramExtra)
	{
		heard.Add(eventID + " " + paramBool + (paramString == null ? "" : " " + paramString));
	}
	
	static void Key(KeyCode key)
	{
		Input.keysUp.Add(key);
		PlayerLoop.RunFrame();
	}
	
	static void Play(string record)
	{
		PlayerPrefs.SetString("GameRecord4x4", record);
		Program.Click("Game2048-Continue");
		PlayerLoop.RunFrame();
	}
	
	// The board as Game2048-Reset saves it: right after a move, before the new tile spawns.
	static string Record(string size)
	{
		Program.Click("Game2048-Reset");
		return PlayerPrefs.GetString("GameRecord" + size, null);
	}
	
	static string Overlay()
	{
		TextWriter console = Console.Out;
		StringWriter text = new StringWriter();
		Console.SetOut(text);
		PlayerLoop.RunGUI();
		Console.SetOut(console);
		return text.ToString();
	}
	
	static int Tiles(string record)
	{
		return record.Replace("~", "").Length;
	}
	
	[Fact]
	public void SliderStepsSetTheSizeAndTheSettingsScreenRestoresIt()
	{
		int[] sizes = { 5, 6, 7, 8, 1, 2, 3, 4 };
		for (int step = 1; step <= 8; step++)
		{
			game.sliderX.SetQuantizationValue(step);
			game.sliderY.SetQuantizationValue(9 - step);
			Program.Click("Game2048-Start");
			Assert.Equal(sizes[step - 1], PlayerPrefs.GetInt("RecordWidth", 0));
			Assert.Equal(sizes[8 - step], PlayerPrefs.GetInt("RecordHeight", 0));
			
			game.sliderX.SetQuantizationValue(1);
			Program.Click("Game2048-Reset");
			Assert.Equal(step, game.sliderX.quantizationValue);
			Assert.Equal(9 - step, game.sliderY.quantizationValue);
			Assert.Equal("Enable-Continue True", heard[heard.Count - 1]);
		}
	}
	
	[Fact]
	public void NewGameHasTheStartTilesOfItsSize()
	{
		Program.Click("Game2048-Start");
		Assert.Contains("Activate-PanelSetting False", heard);
		Assert.Equal(2, Tiles(Record("4x4")));
		
		game.sliderX.SetQuantizationValue(6);
		game.sliderY.SetQuantizationValue(6);
		Program.Click("Game2048-Start");
		string record = Record("2x2");
		Assert.Equal(1, Tiles(record));
		Assert.Contains("0", record);
	}
	
	[Fact]
	public void ArrowMoveMergesScoresSpawnsAndRaisesTheSound()
	{
		Play("0~~~0~~~0~~~0~~~");
		Key(KeyCode.LeftArrow);
		Program.Frames(0.5f);
		Overlay();
		Assert.Contains("Sound2 True", heard);
		Assert.Contains("SetCurrScore True 8", heard);
		
		Key(KeyCode.LeftArrow);
		Assert.Contains("Sound3 True", heard);
		string record = Record("4x4");
		Assert.Equal('2', record[0]);
		Assert.Equal(2, Tiles(record));
	}
	
	[Fact]
	public void MoveRules()
	{
		string[,] moves = {
			// a cell merges once a move: 2,2,2,2 becomes 4,4
			{ "0~~~0~~~0~~~0~~~", "LeftArrow", "1~~~1~~~~~~~~~~~" },
			// a slide, then the merge with the next tile behind
			{ "~~~~0~~~~~~~0~~~", "LeftArrow", "1~~~~~~~~~~~~~~~" },
			// a tile that can't merge stops at the one ahead
			{ "0~~~1~~~~~~~~~~~", "RightArrow", "~~~~~~~~0~~~1~~~" },
			// up moves toward y 0, down toward the bottom
			{ "~0~0~~~~~~~~~~~~", "UpArrow", "1~~~~~~~~~~~~~~~" },
			{ "0~~~~~~~~~~~~~~~", "DownArrow", "~~~0~~~~~~~~~~~~" },
			// nothing can move: the key does nothing
			{ "0~~~1~~~~~~~~~~~", "LeftArrow", "0~~~1~~~~~~~~~~~" },
		};
		for (int i = 0; i < moves.GetLength(0); i++)
		{
			Play(moves[i, 0]);
			Key((KeyCode)Enum.Parse(typeof(KeyCode), moves[i, 1]));
			Assert.Equal(moves[i, 2], Record("4x4"));
		}
		Assert.Equal("Sound1 True", heard.FindLast(delegate(string h) { return h.StartsWith("Sound"); }));
	}
	
	[Fact]
	public void SwipePastFiftyPixelsOnOneAxisMoves()
	{
		Play("0~~~~~~~~~~~~~~~");
		Program.Swipe(80, 0);
		Assert.Equal("~~~~~~~~~~~~0~~~", Record("4x4"));
		
		// Screen y grows upward: a swipe up moves the tiles to the top row.
		Play("~~~0~~~~~~~~~~~~");
		Program.Swipe(0, 80);
		Assert.Equal("0~~~~~~~~~~~~~~~", Record("4x4"));
		
		// Too short, then too diagonal.
		Play("0~~~~~~~~~~~~~~~");
		Program.Swipe(30, 0);
		Program.Swipe(60, 55);
		Assert.Equal("0~~~~~~~~~~~~~~~", Record("4x4"));
	}
	
	[Fact]
	public void PageDownHeldMovesByItself()
	{
		Play("0~~~~~~~~~~~~~~~");
		Input.keysHeld.Add(KeyCode.PageDown);
		PlayerLoop.RunFrame();
		Input.keysHeld.Clear();
		Assert.NotEqual("0~~~~~~~~~~~~~~~", Record("4x4"));
	}
	
	[Fact]
	public void GameIsOverOnlyWhenNoMoveIsLeft()
	{
		// Full, with two equal neighbours: play goes on.
		Play("1101101001011010");
		Assert.DoesNotContain("Activate-YouLose True", heard);
		Program.Click("Game2048-Reset");
		
		Play("0101101001011010");
		Assert.Contains("Activate-YouLose True", heard);
		Assert.False(PlayerPrefs.HasKey("GameRecord4x4"));
		
		heard.Clear();
		Program.Frames(5.1f);
		Assert.Contains("Activate-PanelSetting True", heard);
		Assert.Contains("Enable-Continue False", heard);
	}
	
	[Fact]
	public void ResetSavesAndContinueRestoresAcrossRuns()
	{
		string path = Path.GetTempFileName();
		PlayerPrefs.Load(path);
		Play("0~~~~~~~~~~~~~~~");
		Key(KeyCode.RightArrow);
		PlayerLoop.Send("OnApplicationFocus", false);
		Assert.Equal("~~~~~~~~~~~~0~~~", PlayerPrefs.GetString("GameRecord4x4", null));
		
		Program.Frames(0.5f);
		string record = Record("4x4");
		Assert.Equal(2, Tiles(record));
		Assert.Equal("Enable-Continue True", heard[heard.Count - 1]);
		Program.Click("Game2048-Continue");
		Assert.Equal(record, Record("4x4"));
		
		// Quit saves the game and the prefs file; the next run continues it.
		Program.Click("Game2048-Continue");
		PlayerLoop.RunFrame();
		Key(KeyCode.LeftArrow);
		PlayerLoop.Quit();
		record = PlayerPrefs.GetString("GameRecord4x4", null);
		PlayerPrefs.Load(path);
		File.Delete(path);
		game = Program.BuildScene();
		PlayerLoop.RunFrame();
		Program.Click("Game2048-Continue");
		Assert.Equal(record, Record("4x4"));
	}
	
	[Fact]
	public void SaveRecordRules()
	{
		// Merge counts of 10 and more are letters: 2048 and 2048 make 4096.
		Play("k~~~k~~~~~~~~~~~");
		Key(KeyCode.LeftArrow);
		Assert.Equal("l~~~~~~~~~~~~~~~", Record("4x4"));
		
		// A record shorter than the board is ignored: the start tiles stay.
		Play("0000");
		Assert.Equal(2, Tiles(Record("4x4")));
	}
	
	[Fact]
	public void HighScoreIsKeptPerBoardSize()
	{
		Play("0~~~0~~~~~~~~~~~");
		Key(KeyCode.LeftArrow);
		PlayerLoop.RunFrame();
		Overlay();
		Assert.Contains("SetHighscore True 4", heard);
		
		// Another size chosen after the game does not get its score.
		Program.Click("Game2048-Reset");
		game.sliderX.SetQuantizationValue(1);
		PlayerLoop.RunFrame();
		heard.Clear();
		Overlay();
		Assert.Equal(new string[] { "SetHighscore True 0", "SetCurrScore True 4" }, heard);
		
		game.sliderX.SetQuantizationValue(8);
		Program.Click("Game2048-Start");
		PlayerLoop.RunFrame();
		heard.Clear();
		Overlay();
		Assert.Equal(new string[] { "SetHighscore True 4", "SetCurrScore True 0" }, heard);
	}
	
	// The tile objects under the game; each has a child with its value.
	static List<GameObject> TileObjects()
	{
		List<GameObject> tiles = new List<GameObject>();
		foreach (TextMesh text in Game2048.instance.gameObject.GetComponentsInChildren<TextMesh>())
		{
			if (text.transform.parent.parent == Game2048.instance.transform)
				tiles.Add(text.transform.parent.gameObject);
		}
		return tiles;
	}
	
	static GameObject TileAt(float x, float y)
	{
		return TileObjects().Find(delegate(GameObject tile) { return tile.transform.localPosition.x == x && tile.transform.localPosition.y == y; });
	}
	
	[Fact]
	public void TilesAreObjectsOnTheirCells()
	{
		ShakeCounter template = game.elementArray[10].AddComponent<ShakeCounter>();
		Play("k~~~k~~~~~~~~~~~");
		Assert.NotNull(TileAt(-6, 6));
		Assert.NotNull(TileAt(-2, 6));
		Assert.Equal(16, game.transform.GetChild(0).childCount);
		Assert.Equal(-20f, Camera.main.transform.position.z);
		
		Key(KeyCode.LeftArrow);
		Program.Frames(0.5f);
		Assert.Equal(2, TileObjects().Count);
		Assert.Equal("4096", TileAt(-6, 6).GetComponentInChildren<TextMesh>().text);
		Assert.Equal("8192", game.targetDisplay.GetChild(0).gameObject.GetComponentInChildren<TextMesh>().text);
		Assert.Equal(1, game.targetDisplay.childCount);
		
		// The tile that lands shakes; no other does.
		Play("k~~~~~~~~~~~~~~~");
		Key(KeyCode.RightArrow);
		Program.Frames(0.5f);
		Assert.Equal(1, TileAt(6, 6).GetComponent<ShakeCounter>().shakes);
		Assert.Equal(0, template.shakes);
	}
	
	[Fact]
	public void DebugOverlayShowsTheBoardAndResizesIt()
	{
		Play("0~~~~~~~~~~~~~~~");
		string overlay = Overlay();
		Assert.Contains("IDLE", overlay);
		Assert.Contains("[4] x [4] <Reset>", overlay);
		Assert.Contains("Score 0 Highscore 0", overlay);
		Assert.Contains("[2] [ ] [ ] [ ]", overlay);
		
		GUILayout.typed.Add("3");
		GUILayout.typed.Add("2");
		GUILayout.clicked = "Reset";
		PlayerLoop.RunGUI();
		PlayerLoop.RunFrame();
		Key(KeyCode.LeftArrow);
		overlay = Overlay();
		Assert.Contains("[3] x [2] <Reset>", overlay);
		Assert.EndsWith("Highscore 0\n[ ] [ ] [ ]\n[ ] [ ] [ ]\n", overlay);
		
		// On the settings screen the sliders may choose a larger board than the one shown.
		Program.Click("Game2048-Reset");
		game.sliderX.SetQuantizationValue(1);
		PlayerLoop.RunFrame();
		Assert.EndsWith("Highscore 0\n[ ] [ ] [ ]\n[ ] [ ] [ ]\n", Overlay());
	}
}

/// <summary>
/// Counts the Shake events sent to its object.
/// </summary>
public class ShakeCounter : MonoBehaviour
{
	public int shakes;
	
	void Awake()
	{
		SS.EventManager.AddEventListener("Shake", OnShake);
	}
	
	void OnDestroy()
	{
		SS.EventManager.RemoveEventListener("Shake", OnShake);
	}
	
	void OnShake(string eventID, UnityEngine.Object origSrc, bool paramBool, string paramString, ref object paramRef, params object[] paramExtra)
	{
		shakes++;
	}
}

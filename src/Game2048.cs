/*
 * Runs a 2048 board as a single component driven by a state machine. SETTING waits for start or
 * continue events. SPAWN adds tiles and checks for a lost game. IDLE reads arrows or a swipe, and
 * MOVING slides and merges tiles through Move before returning to SPAWN. RESULT shows the loss and
 * then goes back to SETTING. SetState calls LeaveState on the old state before EnterState on the
 * new one, and Update steps the state, the high score and the board tilt each frame. Tiles live in
 * elementMap, indexed [x, y] with y = 0 as the top row, and board size comes from two sliders.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Game2048 : MonoBehaviour {
	
	/// <summary>
	/// Set by Awake through the instance setter; any later component that finds it already set
	/// destroys itself.
	/// </summary>
	static Game2048 _inst;
	
	public static Game2048 instance
	{
		get {
			if (_inst == null) 
			{
				// AddComponent runs the new component's Awake at once, which stores it in _inst,
				// so this same call returns it.
				GameObject obj = new GameObject("_Game2048");
				obj.AddComponent<Game2048>();
			}
			
			return _inst;
		}
		
		set {
			// A null assignment is ignored, so once set the instance can only be replaced by
			// another component.
			if (value != null)
			{
				_inst = value;
			}
		}
	}
	
	public bool showDebug = false;
	
	int setWidth = 4;
	int setHeight = 4;
	
	int width
	{
		get {
			return setWidth;
		}
		
		set {
			// Clamps to at least 1; the second test also forces a write when the stored size is
			// not positive, even if the same value is assigned.
			if (value != setWidth || setWidth <= 0)
			{
				setWidth = Mathf.Max(value, 1);
			}
		}
	}
	
	int height
	{
		get {
			return setHeight;
		}
		
		set {
			if (value != setHeight || setHeight <= 0)
			{
				setHeight = Mathf.Max(value, 1);
			}
		}
	}
	
	public int initElementCount = 2;
	public int scorePerElement = 2;
	public int spawnRandomRange = 2; //randomly generate 0 or initValue-1, more than initValue will be minus 1
	
	/// <summary>
	/// resultTime is how long the lose screen stays before SETTING; movingTime is both the MOVING
	/// state's length and each tile slide's duration.
	/// </summary>
	float resultTime = 5f;
	float movingTime = 0.15f;
	
	public float gridSize = 4f;
	
	/// <summary>
	/// Degrees the board tilts toward the direction of a move.
	/// </summary>
	[Range(0, 15)]
	public float tiltValue;
	
	public Slider3D sliderX;
	public Slider3D sliderY;
	
	public Transform targetDisplay;
	
	/// <summary>
	/// Tile templates indexed by mergeTime; past the array's end, copies of the last entry are made
	/// and cached in elementTemplate.
	/// </summary>
	public GameObject[] elementArray;
	public GameObject bgTemplate;
	
	Dictionary<int, GameObject> elementTemplate = new Dictionary<int, GameObject>();
	
	GameObject bgRoot;
	
	Vector3 targetRotation;
	Vector3 currRotation;
	
	/// <summary>
	/// maxMerge is the highest mergeTime handed out since the last SETTING; the other two describe
	/// the latest move and stay -1 when nothing merged or moved.
	/// </summary>
	int maxMerge = -1;
	int currMaxMerge = -1;
	int currMaxMove = -1;
	
	/// <summary>
	/// Counts consecutive moves with a merge and picks which Sound event plays, from 1 up to
	/// maxSoundSeq.
	/// </summary>
	int soundSeq = 1;
	int maxSoundSeq = 4;
	
	int score = 0;
	int highScore = 0;
	
	string inputW;
	string inputH;
	
	/// <summary>
	/// Null until the first ResetMap; every method that scans it uses width and height as its
	/// bounds.
	/// </summary>
	Element2048[,] elementMap;
	int elementCount;
	
	Game2048State currState;
	float stateTimer;
	
	/// <summary>
	/// Direction of the pending move, set by UpdateInput and read by EnterState(MOVING); cleared
	/// when leaving MOVING.
	/// </summary>
	int moveX;
	int moveY;
	
	Vector2 swipeVec;
	
	Vector2 mousePrevPos;
	float mouseDragTimer;
	
	/// <summary>
	/// A swipe must be recognised within mouseDragTime seconds of the press, travel past
	/// mouseDragPixel on one axis, and clearly favour that axis by mouseDragPixelDiff.
	/// </summary>
	float mouseDragTime = 0.3f;
	float mouseDragPixel = 50f;
	float mouseDragPixelDiff = 15f;
	
	void Awake()
	{
		if (_inst == null)
		{
			instance = this;
			
			currRotation = targetRotation = transform.localEulerAngles;
			
			SS.EventManager.AddEventListener("Game2048-Start", OnGameStart);
			SS.EventManager.AddEventListener("Game2048-Reset", OnGameReset);
			SS.EventManager.AddEventListener("Game2048-Continue", OnGameContinue);
		}
		else
		{
			// Removes only this component, not its GameObject.
			Destroy(this);
		}
	}
	
	void OnDestroy()
	{
		SS.EventManager.RemoveEventListener("Game2048-Start", OnGameStart);
		SS.EventManager.RemoveEventListener("Game2048-Reset", OnGameReset);
		SS.EventManager.RemoveEventListener("Game2048-Continue", OnGameContinue);
	}
	
	protected void OnGameStart(string eventID, UnityEngine.Object origSrc,
	                                   bool paramBool, string paramString, ref object paramRef, params object[] paramExtra) {
		// Sizes are read before ResetMap builds the map at that size, and then stored so the next
		// SETTING puts the sliders back to it.
		GetWidthFromSlider();
		GetHeightFromSlider();
		
		ResetMap();
		
		PlayerPrefs.SetInt("RecordWidth", width);
		PlayerPrefs.SetInt("RecordHeight", height);
		
		// With elementCount at 0 after ResetMap, SPAWN places the opening tiles.
		SetState(Game2048State.SPAWN);
	}
	
	protected void OnGameContinue(string eventID, UnityEngine.Object origSrc,
	                           bool paramBool, string paramString, ref object paramRef, params object[] paramExtra) {
		OnGameStart(eventID, origSrc, paramBool, paramString, ref paramRef, paramExtra);
		// Start has already spawned opening tiles; LoadGameRecord rebuilds the map from the saved
		// board, replacing them, and leaves the fresh board when no record fits.
		LoadGameRecord();
	}
	
	int GetWidthFromSlider()
	{
		if (sliderX != null)
		{
			// Maps the slider step onto a 1..8 size. Step 8 gives 4, and step 4 gives 8.
			// The mapping is its own inverse, so EnterState writes the step with it too.
			int curr = (sliderX.quantizationValue + 4 - 1) % 8 + 1;
			if (curr != width)
			{
				setWidth = curr;
			}
		}
		
		return width;
	}
	
	int GetHeightFromSlider()
	{
		if (sliderY != null)
		{
			// Same step-to-size mapping as for the width.
			int curr = (sliderY.quantizationValue + 4 - 1) % 8 + 1;
			if (curr != height)
			{
				setHeight = curr;
			}
		}
		
		return height;
	}
	
	protected void OnGameReset(string eventID, UnityEngine.Object origSrc,
	                           bool paramBool, string paramString, ref object paramRef, params object[] paramExtra) {
		// Saved first, because SaveGameRecord skips SETTING.
		SaveGameRecord();
		SetState(Game2048State.SETTING);
	}
	
	public void CalcCurrPosition(int x, int y, out Vector3 pos)
	{
		pos = Vector3.zero;
		
		// Centres the grid on the local origin: with width 4 and gridSize 4, x = 0 gives -6 and x
		// = 3 gives 6; y is flipped so row 0 sits at the top.
		pos.x = x * gridSize - 0.5f * (width - 1) * gridSize;
		
		pos.y = -y * gridSize + 0.5f * (height - 1) * gridSize;
	}
	
	GameObject getTemplate(int mergeTime)
	{
		// A template set in the inspector for this mergeTime is used as is.
		if (mergeTime >= 0 && mergeTime < elementArray.Length && elementArray[mergeTime] != null)
		{
			return elementArray[mergeTime];
		}
		
		if (elementArray.Length > 0 && elementArray[elementArray.Length - 1] != null)
		{
			if (elementTemplate.ContainsKey(mergeTime))
			{
				return elementTemplate[mergeTime];
			}
			
			// Higher values reuse the last template with its label changed to the tile value.
			GameObject last = elementArray[elementArray.Length - 1];
			
			GameObject template = Instantiate(last) as GameObject;
			
			template.transform.parent = last.transform.parent;
			template.name = mergeTime.ToString();
			
			// Activated so GetComponentInChildren finds the TextMesh, which it skips on inactive
			// objects, then hidden again so the copy stays a template only.
			template.SetActive(true);
			
			TextMesh tm = template.GetComponentInChildren<TextMesh>();
			if (tm != null)
			{
				tm.text = CalcScore(mergeTime).ToString();
			}
			
			template.SetActive(false);
			
			elementTemplate.Add(mergeTime, template);
			
			return template;
		}
		
		// With no usable last template, a bare placeholder is made on each call and not cached.
		return new GameObject("Test", typeof(MeshRenderer));
	}
	
	public GameObject GetTemplate(int mergeTime)
	{
		// The first time a higher mergeTime is requested, targetDisplay is rebuilt to show the
		// next value up: reaching mergeTime 0 shows the template for 1.
		if (mergeTime > maxMerge)
		{
			maxMerge = mergeTime;
			
			if (targetDisplay != null)
			{
				for (int i = 0; i < targetDisplay.childCount; i++)
				{
					// Destroy takes effect at the end of the frame, so childCount stays fixed
					// while this index loop runs.
					Destroy(targetDisplay.GetChild(i).gameObject);
				}
				
				GameObject display = Instantiate(getTemplate(maxMerge + 1)) as GameObject;
				
				display.transform.parent = targetDisplay;
				display.transform.localPosition = Vector3.zero;
				display.transform.localScale = Vector3.one;
				display.SetActive(true);
				
				Renderer[] rs = display.GetComponentsInChildren<Renderer>();
				if (rs != null)
				{
					foreach (Renderer r in rs)
					{
						// Each renderer of the display copy is moved to the UILayer2 layer.
						r.gameObject.layer = LayerMask.NameToLayer("UILayer2");
					}
				}
			}
		}
		
		return getTemplate(mergeTime);
	}
	
	void SetState(Game2048State nextState)
	{
		if (!CanEnterState(nextState))
			return;
		
		// LeaveState runs while currState is still the old state, since it switches on that field.
		LeaveState(nextState);
		stateTimer = 0;
		
		EnterState(nextState);
		currState = nextState;
		if (showDebug)
		{
			print("currState = " + currState);
		}
	}

	void ResetMap()
	{
		inputW = width.ToString();
		inputH = height.ToString();
		
		score = 0;
		
		// Old tiles are deleted before the map is replaced, so none are left in the scene.
		if (elementMap != null)
		{
			foreach (Element2048 ele in elementMap)
			{
				if (ele != null)
				{
					ele.Delete();
				}
			}
		}
		
		elementMap = new Element2048[width, height];
		
		elementCount = 0;
		
		if (bgRoot != null)
		{
			Destroy(bgRoot);
		}
		
		// Bounds start at zero, so the centre found below always takes the origin into account.
		Vector3 max = Vector3.zero;
		Vector3 min = Vector3.zero;
		
		if (bgTemplate != null)
		{
			// The template itself is hidden; each copy is switched on after it is made.
			bgTemplate.SetActive(false);
			
			bgRoot = new GameObject("BG");
			bgRoot.transform.parent = gameObject.transform;
			bgRoot.transform.position = Vector3.zero;
			
			for (int x = 0; x < width; x++)
			for (int y = 0; y < height; y++)
			{
				Vector3 currPos;
				CalcCurrPosition(x, y, out currPos);
				
				GameObject go = Instantiate(bgTemplate) as GameObject;
				go.SetActive(true);
				
				go.transform.parent = bgRoot.transform;
				
				go.transform.localPosition = currPos;
				go.transform.localRotation = bgTemplate.transform.localRotation;
				go.SetActive(true);
				
				max = Vector3.Max(go.transform.position, max);
				min = Vector3.Min(go.transform.position, min);
			}
		}
		
		if (Camera.main)
		{
			// Centres the main camera on the tiles and backs it off by five units per cell of the
			// longer side: a 4x4 board puts it 20 units back.
			Camera.main.transform.position = (max + min) / 2f;
			Camera.main.transform.Translate(Vector3.back * Mathf.Max(width, height) * 5f);
		}
	}

	void Start () {
		// The template objects are hidden so only spawned copies show.
		foreach (GameObject go in elementArray)
		{
			go.SetActive(false);
		}
		
		SetState(Game2048State.SETTING);
	}
	
	void Update () {
		UpdateState();
		
		UpdateScore();
		
		UpdateRotation();
	}
	
	void UpdateScore()
	{
		int currWidth = GetWidthFromSlider();
		int currHeight = GetHeightFromSlider();
		
		// Example key: Highscore4x4.
		string highscoreName = "Highscore" + currWidth + "x" + currHeight;
		
		// The default is the current score, and the max keeps the stored best. This is written
		// every frame under the key for the size currently set on the sliders. On the settings
		// screen they may choose another size, so the last game's score counts only in a game.
		int currScore = score;
		if (currState == Game2048State.SETTING)
		{
			currScore = 0;
		}
		
		highScore = PlayerPrefs.GetInt(highscoreName, currScore);
		highScore = Mathf.Max(highScore, currScore);
		
		PlayerPrefs.SetInt(highscoreName, highScore);
		
		CheckShowContinue();
	}
	
	void CheckShowContinue()
	{
		object objRef = null;
		// Tells the UI whether a saved board exists for the size now set, which enables Continue.
		SS.EventManager.Broadcast("Enable-Continue", this, CheckCanLoad(), null, ref objRef);
	}
	
	bool CanEnterState(Game2048State nextState)
	{
		return true;
	}
	
	void RandomSpawn(int x, int y)
	{
		// Draws 0..spawnRandomRange, then folds 1 into 0: with range 2, draws 0, 1, 2 become
		// mergeTime 0, 0, 1, so a value-2 tile is twice as likely as a value-4 tile.
		int jumpTime = Random.Range(0, spawnRandomRange + 1);
		jumpTime = Mathf.Max(0, jumpTime - 1);
		
		elementMap[x, y] = new Element2048(x, y, jumpTime);
	}
	
	void EnterState(Game2048State nextState)
	{
		switch (nextState)
		{
			case Game2048State.SETTING:
			
			if (sliderX != null && sliderY != null)
			{
				sliderX.SetQuantizationValue((PlayerPrefs.GetInt("RecordWidth", 4) + 4 - 1) % 8 + 1);
				sliderY.SetQuantizationValue((PlayerPrefs.GetInt("RecordHeight", 4) + 4 - 1) % 8 + 1);
				
				GetWidthFromSlider();
				GetHeightFromSlider();
			}
			
			maxMerge = -1;
			
			object objRef = null;
			SS.EventManager.Broadcast("Activate-PanelSetting", 
				this, true, null, ref objRef);
			
			CheckShowContinue();
			
			break;
			
			case Game2048State.IDLE:
			
			break;
			
			case Game2048State.SPAWN:
			
			int x = 0;
			int y = 0;
			
			// A count of 0 means a new board, which gets its opening tiles; otherwise one tile is
			// added after a move.
			if (elementCount <= 0)
			{
				// Boards under nine cells open with a single lowest-value tile; larger ones get up
				// to initElementCount random tiles.
				if (width * height < 9)
				{
					while (FindEmptySpace(out x, out y) && 
					       elementCount < 1 && 
					       elementCount < width * height)
					{
						elementMap[x, y] = new Element2048(x, y, 0);
						elementCount++;
					}
				}
				else
				{
					while (FindEmptySpace(out x, out y) && 
					       elementCount < initElementCount && 
					       elementCount < width * height)
					{
						RandomSpawn(x, y);
						elementCount++;
					}
				}
			}
			else if (FindEmptySpace(out x, out y))
			{
				RandomSpawn(x, y);
				elementCount++;
			}
			
			break;
			
			case Game2048State.MOVING:
			
			if (elementMap == null)
				return;
			
			targetRotation = Vector3.zero;
			
			// Tilts the board toward the move: right sets the y rotation to -tiltValue, left to
			// +tiltValue, and the x rotation does the same for down and up.
			if (moveX > 0)
			{
				targetRotation.y = -tiltValue;
			}
			else if (moveX < 0)
			{
				targetRotation.y = tiltValue;
			}
			else if (moveY > 0)
			{
				targetRotation.x = -tiltValue;
			}
			else if (moveY < 0)
			{
				targetRotation.x = tiltValue;
			}
			
			Move();
			
			// A merging move raises soundSeq one step up to maxSoundSeq and any other move drops
			// it to 1, so three merging moves in a row from the start play Sound2, Sound3, Sound4.
			if (currMaxMerge >= 0)
			{
				soundSeq = Mathf.Min(soundSeq + 1, maxSoundSeq);
			}
			else
			{
				soundSeq = 1;
			}
			
			objRef = null;
			SS.EventManager.Broadcast("Sound" + soundSeq, 
				this, true, null, ref objRef);
			
			break;
			
			case Game2048State.RESULT:
			
			// A lost board is removed so Continue can't restore it.
			ClearGameRecord();
			
			objRef = null;
			SS.EventManager.Broadcast("Activate-YouLose", 
				this, true, null, ref objRef);
			
			break;
		}
	}
	
	void OnApplicationFocus(bool focus)
	{
		// Losing focus saves the board, since the app may be closed without returning.
		if (!focus)
		{
			SaveGameRecord();
		}
	}
	
	void OnApplicationQuit()
	{
		SaveGameRecord();
	}
	
	void LeaveState(Game2048State nextState)
	{
		object objRef = null;
		
		switch (currState)
		{
			case Game2048State.SETTING:
			
			SS.EventManager.Broadcast("Activate-PanelSetting", 
				this, false, null, ref objRef);
			
			break;
			
			case Game2048State.IDLE:
			
			break;
			
			case Game2048State.SPAWN:
			
			break;
			
			case Game2048State.MOVING:
			
			// Clearing the tilt target lets UpdateRotation ease the board back flat.
			moveX = moveY = 0;
			targetRotation = Vector3.zero;
			
			break;
			
			case Game2048State.RESULT:
			
			SS.EventManager.Broadcast("Activate-YouLose", 
				this, false, null, ref objRef);
			
			break;
		}
	}
	
	void UpdateState()
	{
		switch (currState)
		{
			case Game2048State.IDLE:
			
			// UpdateInput returns true only when the chosen direction would change the board, so a
			// blocked key does nothing.
			if (UpdateInput())
			{
				SetState(Game2048State.MOVING);
			}
			
			break;
			
			case Game2048State.SPAWN:
			
			if (Movable())
			{
				// Stays in SPAWN while any touch is down, so input resumes only after the finger
				// lifts.
				if (Input.touchCount == 0)
				{
					SetState(Game2048State.IDLE);
				}
			}
			else
			{
				// No empty cell and no equal neighbours means the game is lost.
				SetState(Game2048State.RESULT);
			}
			
			break;
			
			case Game2048State.MOVING:
			
			if (stateTimer > movingTime)
			{
				SetState(Game2048State.SPAWN);
			}
			
			break;
			
			case Game2048State.RESULT:
			
			if (stateTimer > resultTime)
			{
				SetState(Game2048State.SETTING);
			}
			
			break;
		}
		
		// Added after the switch, so after a state change the timer ends the frame at deltaTime,
		// not zero.
		stateTimer += Time.deltaTime;
	}
	
	bool FindEmptySpace(out int x, out int y)
	{
		y = x = 0;
		
		if (elementMap == null)
			return false;
		
		List<Space2048> emptySpace = new List<Space2048>();
		for (int i = 0; i < width; i++)
		for (int j = 0; j < height; j++)
		{
			if (elementMap[i, j] == null)
			{
				emptySpace.Add(new Space2048(i, j));
			}
		}
		
		// Picks a uniform index among empty cells and walks to it; with no empty cell the list is
		// empty and false is returned.
		int randEmptySpace = Random.Range(0, emptySpace.Count);
		foreach (Space2048 space in emptySpace)
		{
			if (randEmptySpace <= 0)
			{
				x = space.x;
				y = space.y;
				
				return true;
			}
			
			randEmptySpace--;
		}
		
		return false;
	}
	
	bool Movable()
	{
		if (elementMap == null)
			return false;
		
		int x = 0;
		int y = 0;
		
		if (FindEmptySpace(out x, out y))
			return true;
		
		// Testing only the right and lower neighbour of each tile covers every adjacent pair once.
		for (int i = 0; i < width; i++)
		for (int j = 0; j < height; j++)
		{
			if (elementMap[i, j] != null)
			{
				if (i < width - 1 && elementMap[i+1, j] != null && elementMap[i, j].mergeTime == elementMap[i+1, j].mergeTime)
					return true;
				
				if (j < height - 1 && elementMap[i, j+1] != null && elementMap[i, j].mergeTime == elementMap[i, j+1].mergeTime)
					return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Slides every row or column toward the wall of the move, merging each equal pair once. With
	/// moveElement false it returns true at the first tile that could move or merge and changes
	/// nothing; otherwise it applies the move and returns false.
	/// </summary>
	bool Move(bool moveElement = true)
	{
		currMaxMerge = -1;
		currMaxMove = -1;
		
		moveX = Mathf.Clamp(moveX, -1, 1);
		moveY = Mathf.Clamp(moveY, -1, 1);
		
		if (moveX > 0 || moveX < 0)
		{
			for (int y = 0; y < height; y++)
			{
				// The target cell x walks from the far wall inward, and the inner loop finds the
				// nearest tile behind it. Moving right with width 4 and row [2, 2, 2, _] gives [_,
				// _, 2, 4].
				for (int x = moveX > 0 ? width - 1 : 0; moveX > 0 ? x > 0 : x < width + moveX; x = x - moveX)
				{
					for (int check = x - moveX; moveX > 0 ? check >= 0 : check < width; check = check - moveX)
					{
						if (elementMap[check, y] != null)
						{
							if (elementMap[x, y] != null)
							{
								// Equal values merge into the target, which then is done, so a
								// cell merges at most once per move.
								if (elementMap[x, y].mergeTime == elementMap[check, y].mergeTime)
								{
									if (!moveElement)
										return true;
									
									// Both tiles count: two mergeTime-0 tiles with scorePerElement
									// 2 add 2 + 2 = 4.
									score += CalcScore(elementMap[x, y].mergeTime) + CalcScore(elementMap[check, y].mergeTime);
									elementMap[x, y].Merge();
									elementMap[check, y].Go(x, y, true);
									
									elementMap[check, y] = null;
									
									elementCount--;
									
									// Only compared against -1 by EnterState, which tests whether
									// this move merged anything.
									currMaxMerge = Mathf.Max(currMaxMerge, elementMap[x, y].mergeTime + 1);
									
									break;
								}
								
								//Can't merge
								break;
							}
							else
							{
								if (!moveElement)
									return true;
								
								elementMap[x, y] = elementMap[check, y];
								elementMap[x, y].Go(x, y, false);
								
								elementMap[check, y] = null;
								
								currMaxMove = Mathf.Max(currMaxMove, elementMap[x, y].mergeTime);
								
								// Undoes the coming loop step so the target cell, now filled, is
								// checked again for a merge partner.
								x += moveX;
								
								break;
							}
						}
					}
				}
			}
		}
		else if (moveY > 0 || moveY < 0)
		{
			// Same scheme along columns; moveY > 0 moves toward the bottom row.
			for (int x = 0; x < width; x++)
			{
				for (int y = moveY > 0 ? height - 1 : 0; moveY > 0 ? y > 0 : y < height + moveY; y = y - moveY)
				{
					for (int check = y - moveY; moveY > 0 ? check >= 0 : check < height; check = check - moveY)
					{
						if (elementMap[x, check] != null)
						{
							if (elementMap[x, y] != null)
							{
								if (elementMap[x, y].mergeTime == elementMap[x, check].mergeTime)
								{
									if (!moveElement)
										return true;
									
									score += CalcScore(elementMap[x, y].mergeTime) + CalcScore(elementMap[x, check].mergeTime);
									elementMap[x, y].Merge();
									elementMap[x, check].Go(x, y, true);
									
									elementMap[x, check] = null;
									
									elementCount--;
									
									currMaxMerge = Mathf.Max(currMaxMerge, elementMap[x, y].mergeTime + 1);
									
									break;
								}
								
								//Can't merge
								break;
							}
							else
							{
								if (!moveElement)
									return true;
								
								elementMap[x, y] = elementMap[x, check];
								elementMap[x, y].Go(x, y, false);
								
								elementMap[x, check] = null;
								
								currMaxMove = Mathf.Max(currMaxMove, elementMap[x, y].mergeTime);
								
								y += moveY;
								
								break;
							}
						}
					}
				}
			}
		}
		
		return false;
	}
	
	bool TryMove()
	{
		return Move(false);
	}
	
	bool UpdateInput()
	{
		// Lets touches drive the mouse calls below, so one path handles both.
		Input.simulateMouseWithTouches = true;
		
		bool swipeLeft = false;
		bool swipeRight = false;
		bool swipeUp = false;
		bool swipeDown = false;
		
		if (Input.GetMouseButtonDown(0))
		{
			// Each press starts a fresh swipe.
			swipeVec = Vector2.zero;
			
			mousePrevPos = Input.mousePosition;
			mouseDragTimer = 0;
		}
		else if (Input.GetMouseButton(0))
		{
			Vector2 currPos = Input.mousePosition;
			swipeVec += currPos - mousePrevPos;
			mousePrevPos = currPos;
			
			mouseDragTimer += Time.deltaTime;
			
			if(mouseDragTimer < mouseDragTime)
			{
				float currDragX = Mathf.Abs(swipeVec.x);
				float currDragY = Mathf.Abs(swipeVec.y);
				
				// Sizes are capped at mouseDragPixel before being compared, so a diagonal drag is
				// ignored: a drag of (60, 20) gives 50 - 20 = 30 and counts as right, while (60,
				// 45) gives 5 and is not accepted yet.
				float posDiff = Mathf.Abs(Mathf.Min(mouseDragPixel, currDragX) - Mathf.Min(mouseDragPixel, currDragY));
				
				if (posDiff > mouseDragPixelDiff)
				{
					if (currDragX > mouseDragPixel || currDragY > mouseDragPixel)
					{
						print(new Vector2(currDragX, currDragY));
						
						if (currDragX > currDragY)
						{
							if (swipeVec.x < 0)
							{
								swipeLeft = true;
							}
							else if (swipeVec.x > 0)
							{
								swipeRight = true;
							}
						}
						else
						{
							if (swipeVec.y < 0)
							{
								swipeUp = true;
							}
							else if (swipeVec.y > 0)
							{
								swipeDown = true;
							}
						}
						// Uses up the time window, so one press yields at most one swipe.
						mouseDragTimer = mouseDragTime;
					}
				}
			}
		}
		
		// Cleared every frame, but left set after a successful test so EnterState(MOVING) can read
		// the direction.
		moveX = moveY = 0;
		
		// Keys act on release.
		if (Input.GetKeyUp(KeyCode.LeftArrow) || swipeLeft)
		{
			moveX = -1;
			return TryMove();
		}
		else if (Input.GetKeyUp(KeyCode.RightArrow) || swipeRight)
		{
			moveX = 1;
			return TryMove();
		}
		else if (Input.GetKeyUp(KeyCode.UpArrow) || swipeDown)
		{
			moveY = -1;
			return TryMove();
		}
		else if (Input.GetKeyUp(KeyCode.DownArrow) || swipeUp)
		{
			moveY = 1;
			return TryMove();
		}
		else if (Input.GetKey(KeyCode.PageDown))
		{
			int xy01 = Random.Range(0, 2); 
			
			if (xy01 == 0)
			{
				moveX = 1;
			}
			else
			{
				moveY = 1;
			}
			
			if (!TryMove())
			{
				if (xy01 == 0)
				{
					moveX = 0;
					moveY = 1;
				}
				else
				{
					moveX = 1;
					moveY = 0;
				}
				
				if (!TryMove())
				{
					moveY = 0;
					moveX = -1;
					if (!TryMove())
					{
						moveX = 0;
						moveY = -1;
					}
				}
			}
			
			return true;
		}
		
		return false;
	}
	
	
	int CalcScore(int mergeTime)
	{
		// scorePerElement to the power mergeTime + 1: with 2, mergeTime 0 gives 2 and mergeTime 3
		// gives 16.
		return (int)Mathf.Pow(scorePerElement, mergeTime + 1);
	}
	
	/// <summary>
	/// One character per cell: '~' for empty, '0' to '9' for mergeTime 0 to 9, and letters from 'k'
	/// for 10 and up.
	/// </summary>
	char EncodeDigit(int mergeTime)
	{
		if (mergeTime < 0)
		{
			return '~';
		}
		
		if (mergeTime >= 0 && mergeTime <= 9)
		{
			return (char)('0' + mergeTime);
		}
		
		return (char)('a' + mergeTime);
	}
	
	int DecodeDigit(char digit)
	{
		if (digit == '~')
		{
			return -1;
		}
		
		// Letters after 'a' give back the mergeTime Encode used: 'k' gives 10; digits fall through
		// to int.Parse.
		int currInt = digit - 'a';
		if (currInt > 0)
		{
			return currInt;
		}
		
		return int.Parse(digit.ToString());
	}
	
	void SaveGameRecord()
	{
		if (elementMap == null)
		{
			return;
		}
		
		// No game is in progress in SETTING or RESULT, and RESULT has already cleared the record.
		if (currState == Game2048State.RESULT || currState == Game2048State.SETTING)
		{
			return;
		}
		
		string record = string.Empty;
		
		// Column by column, the same order LoadGameRecord reads: a 2x2 board with mergeTime 0 at
		// (0, 0) and 1 at (1, 1) saves as 0~~1.
		for (int x = 0; x < width; x++)
		for (int y = 0; y < height; y++)
		{
			Element2048 curr = elementMap[x, y];
			int currMergeTime = -1;
			
			if (curr != null)
			{
				currMergeTime = curr.mergeTime;
			}
			
			record += EncodeDigit(currMergeTime);
		}
		
		print(record);
		print("Save " + GetGameRecordName());
		PlayerPrefs.SetString(GetGameRecordName(), record);
	}
	
	bool CheckCanLoad()
	{
		// The key depends on the current width and height, so each board size keeps its own saved
		// game.
		return PlayerPrefs.HasKey(GetGameRecordName());
	}
	
	void ClearGameRecord()
	{
		print("Clear " + GetGameRecordName());
		if (PlayerPrefs.HasKey(GetGameRecordName()))
		{
			PlayerPrefs.DeleteKey(GetGameRecordName());
			if (PlayerPrefs.HasKey(GetGameRecordName()))
			{
				print("Fail!");
			}
			else
			{
				print("Success!");
			}
		}
	}
	
	string GetGameRecordName()
	{
		return "GameRecord" + width + "x" + height;
	}
	
	void LoadGameRecord()
	{
		print("Load " + GetGameRecordName());
		// The default marks a missing key.
		string record = PlayerPrefs.GetString(GetGameRecordName(), "empty");
		
		if (record == "empty")
			return;
		
		// A record too short for this size is ignored; extra characters beyond width * height are
		// not read.
		if (record.Length < width * height)
			return;
		
		print(record);
		
		// ResetMap also sets the score to 0, so a loaded game starts from score zero.
		ResetMap();
		
		elementCount = 0;
		
		int currIndex = 0;
		for (int x = 0; x < width; x++)
		for (int y = 0; y < height; y++)
		{
			int curr = DecodeDigit(record[currIndex]);
			if (curr >= 0)
			{
				elementMap[x, y] = new Element2048(x, y, curr);
				elementCount++;
			}
			
			currIndex++;
		}
	}
	
	void OnGUI()
	{
		if (showDebug)
		{
			GUILayout.Label(currState.ToString());
		}
		
		if (showDebug)
		{
			GUILayout.BeginHorizontal();
			
			inputW = GUILayout.TextField(inputW);
			GUILayout.Label("x");
			inputH = GUILayout.TextField(inputH);
			
			
			if (GUILayout.Button("Reset"))
			{
				int _width = width;
				int _height = height;
				
				if (int.TryParse(inputW, out _width) && 
				    int.TryParse(inputH, out _height))
				{
					width = _width;
					height = _height;
					
					// The sliders set the size every frame, so they are put on the typed size.
					if (sliderX != null && sliderY != null)
					{
						sliderX.SetQuantizationValue((width + 4 - 1) % 8 + 1);
						sliderY.SetQuantizationValue((height + 4 - 1) % 8 + 1);
					}
					
					ResetMap();
					// The horizontal group opened above is closed before the early return.
					GUILayout.EndHorizontal();
					return;
				}
			}
			
			
			GUILayout.EndHorizontal();
		}
		
		object objRef = null;
		
		// Both scores are broadcast on every OnGUI call, which Unity can make several times per
		// frame.
		SS.EventManager.Broadcast("SetHighscore", 
			this, true, highScore.ToString(), ref objRef, null);
		
		SS.EventManager.Broadcast("SetCurrScore", 
			this, true, score.ToString(), ref objRef, null);
		
		if (showDebug)
		{
			GUILayout.Label("Score " + score + " Highscore " + highScore);
			
			if (elementMap != null)
			{
				// Drawn at the board's own size, which the sliders may have changed since.
				for (int y = 0; y < elementMap.GetLength(1); y++)
				{
					GUILayout.BeginHorizontal();
					for (int x = 0; x < elementMap.GetLength(0); x++)
					{
						Element2048 curr = elementMap[x, y];
						
						if (curr == null)
						{
							GUILayout.Label("[ ]");
						}
						else
						{
							GUILayout.Label("[" + CalcScore(curr.mergeTime) + "]");
						}
					}
					GUILayout.EndHorizontal();
				}
			}
		}
		
		switch (currState)
		{
			case Game2048State.IDLE:
			break;
			
			case Game2048State.SPAWN:
			break;
			
			case Game2048State.MOVING:
			break;
			
			case Game2048State.RESULT:
			break;
		}
	}
	
	public enum Game2048State
	{
		/// <summary>
		/// NONE is the state before Start; LeaveState has no case for it.
		/// </summary>
		NONE,
		SETTING,
		SPAWN,
		IDLE,
		MOVING,
		RESULT,
	}
	
	public void MoveElement(GameObject go, Vector3 target, bool delete, Element2048 ele, GameObject spawn = null)
	{
		// Runs the slide as a coroutine lasting movingTime, matching how long MOVING waits.
		StartCoroutine(Moving(go, movingTime, target, delete, ele, spawn));
	}
	
	IEnumerator Moving(GameObject go, float time, Vector3 target, bool delete, Element2048 ele, GameObject spawn)
	{
		if (go != null)
		{
			float timer = 0;
			
			// A non-positive time skips the loop and snaps straight to the target.
			while(timer < time && time > 0)
			{
				if (go != null)
				{
					Vector3 diff = target - go.transform.localPosition;
					
					// Within 0.01 units the tile snaps to the target.
					if (diff.sqrMagnitude < 0.0001f)
					{
						go.transform.localPosition = target;
					}
					else
					{
						Vector3 newPos = go.transform.localPosition;
						
						// Covers the remaining distance at even speed over the remaining time: 4
						// units with 0.1 s left and a 0.02 s frame moves 0.8 units.
						float currDist = Mathf.Min(diff.magnitude, diff.magnitude / (time - timer) * Time.deltaTime);
						
						newPos = newPos + currDist * diff.normalized;
						
						go.transform.localPosition = newPos;
					}
					
					
					timer += Time.deltaTime;
					yield return null;
				}
				else
				{
					// Stops if the object was destroyed during the slide.
					break;
				}
			}
			
			if (go != null)
			{
				go.transform.localPosition = target;
				
				// After arrival, a spawn effect is instantiated at the tile's spot, stored as
				// ele.currObj and parented under the board, and its particle system is played.
				if (spawn != null)
				{
					if (ele != null)
					{
						ele.currObj = Instantiate(spawn) as GameObject;
						
						if (ele.currObj != null)
						{
							ele.currObj.SetActive(true);
							ele.currObj.transform.parent = instance.gameObject.transform;
							ele.currObj.transform.localPosition = go.transform.localPosition;
							ele.currObj.transform.localRotation = Quaternion.identity;
							
							ParticleSystem ps = ele.currObj.GetComponentInChildren<ParticleSystem>();
							if (ps != null)
							{
								ps.Play();
							}
						}
					}
				}
				
				// Tiles merged away are destroyed; others get a Shake event.
				if (delete)
				{
					Destroy(go);
				}
				else
				{
					object objRef = null;
					
					SS.EventManager.SendObjectEvent(go, "Shake", go, true, null, ref objRef);
				}
			}
		}
	}
	
	void UpdateRotation()
	{
		float rotateSpeed = 180.0f * Mathf.Deg2Rad;
		// Moves the Euler angles as a vector: the direction turns up to 180 degrees' worth of
		// radians per second and the length changes at most 0.5 per frame.
		currRotation = Vector3.RotateTowards(currRotation, targetRotation, rotateSpeed * Time.deltaTime, 0.5f);
		
		transform.localEulerAngles = currRotation;
		
		transform.localRotation = Quaternion.Slerp(transform.localRotation, Quaternion.Euler(currRotation), 0.15f);
	}
}

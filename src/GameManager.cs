/*
 * Keeps one persistent object that runs the whole game session: it builds the world and level
 * tables from its own child objects, tracks players, lives, hearts and per-level best results, and
 * stores each save slot in PlayerPrefs. Scene changes go through FadeToScene, whose coroutine
 * fades the screen, opens a menu, loads the scene and then sets the next game status. Menu opening
 * and closing pause or resume the game by lowering Time.timeScale after a real-time delay. World
 * and level indices held as current are one-based, while the arrays and save keys are zero-based,
 * so most methods subtract one before indexing. Start must run before any game is started, since
 * it fills the tables and the slot texts.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; other components reach the manager through this, including UpdateMenuOverview
	/// itself.
	/// </summary>
	public static GameManager instance = null;
	
	/// <summary>
	/// Capacity of the world and level tables; Start stops scanning child objects once these are
	/// reached.
	/// </summary>
	private const uint maxWorlds = 10;
	private const uint maxLevels = 10;
	
	public enum GAMEEVENT                                                               // Game events
	{
		NONE = 0,
	};
	
	public enum GAMESTATUS                                                              // Game states
	{
		NONE = 0,
		TITLE,
		MENU_MAIN,
		MENU_LEVEL,
		MENU_WORLD,
		GAME_INIT,
		GAME_LOAD,
		GAME_WORLD,
		GAME_LEVEL,
	};
	
	public enum PLAYERCHARACTER
	{
		PC_NONE = 0,
		PC_CHARACTER0,
		PC_CHARACTER1,
		PC_CHARACTER2,
		PC_CHARACTER3
	}
	
	/// <summary>
	/// Per-level data: name, scene and unlock thresholds come from the scene's LevelInfo objects,
	/// and the rest holds the best results recorded so far. A time of 999 and heartsLost/livesLost
	/// of int.MaxValue mean nothing has been recorded yet, so LevelCompleted's Min keeps the first
	/// real value.
	/// </summary>
	public struct SLevelInformation                                                     // Level information
	{
		public string name;
		public string scene;
		public bool unlocked;
		public bool unlockedFresh;
		public int coinsRequired;
		public int crystalsRequired;
		public bool finished;
		public int coins;
		public bool[] aCrystals;
		public int time;
		public int score;
		public int livesLost;
		public int heartsLost;
	};
	
	/// <summary>
	/// Per-world data; numLevels counts how many entries of this world's row in aLevelInfo are
	/// filled, and every loop over levels stops there.
	/// </summary>
	public struct SWorldInformation                                                     // World information
	{
		public string name;
		public string scene;
		public bool unlocked;
		public bool unlockedFresh;
		public int coinsRequired;
		public int crystalsRequired;
		public int numLevels;
		public bool finished;
		public int coins;
		public int crystals;
		public int time;
		public int score;
	};
	
	/// <summary>
	/// Cached summary of one save slot, rebuilt from PlayerPrefs by UpdateSlotInfos; info is the
	/// text shown on the slot button.
	/// </summary>
	public struct SGameSlotInfo                                                         // Save slot informatio
	{
		public bool used;
		public string info;
		public int score;
		public int lives;
		public int year;
		public int month;
		public int day;
		public int hour;
		public int minute;
	};
	
	/// <summary>
	/// Runtime state of one player; hearts can drop to -1 and timeLeftLosingHeart is lowered by one
	/// per ReduceTimeLeftLosingHeart call.
	/// </summary>
	public struct SPlayerInformation                                                    // Player information
	{
		public PLAYERCHARACTER character;
		public int hearts;
		public float timeLeftLosingHeart;
		public bool isDead;
	};
	
	public const uint numberOfPlayers = 4;
	private int currentPlayers = 1;
	
	/// <summary>
	/// Save slots are numbered 0 to 2; ResetSlot rejects anything outside this range.
	/// </summary>
	private static uint numberOfGameSlots = 3;

	private int currentGameSlot = 0;
	
	private string currentWorldName = string.Empty;
	private string currentWorldScene = string.Empty;
	public int currentWorldIndex = 0;
	private string currentLevelName = string.Empty;
	private string currentLevelScene = string.Empty;
	/// <summary>
	/// Together with currentWorldIndex this is one-based when it names a level; 0 means no level is
	/// selected, as after InitNewGame.
	/// </summary>
	public int currentLevelIndex = 0;
	
	/// <summary>
	/// Best results of the level being loaded, copied by LoadLevelScene so the level scene can show
	/// them; 999 matches the "no time yet" value of the table.
	/// </summary>
	private int currentLevelTimeBest = 999;
	private int currentLevelScoreBest = 0;
	private int currentLevelCoinsBest = 0;
	private bool[] aCurrentLevelCrystalsBest = new bool[LevelManager.numberOfCrystals];
	
	/// <summary>
	/// Continue point inside the current world; LoadWorldScene and SetWorldIndex set it to the
	/// level index, LoadLevelScene clears it to 0.
	/// </summary>
	private int currentContinue = 0;
	
	private int numWorldsUnlocked = 0;
	
	/// <summary>
	/// When true, all players share one heart pool: every player entry holds the same total and is
	/// changed together.
	/// </summary>
	public bool commonHearts = true;
	public int maxHearts = 2;
	
	public int initialLives = 3;
	public int initialHearts = 1;
	public float timeLosingHeart = 2;
	
	/// <summary>
	/// Number of worlds actually found by Start; loops over the tables use this instead of
	/// maxWorlds.
	/// </summary>
	private uint numWorlds = maxWorlds;
	
	public GameObject prefabCharacter0;
	public Material prefabMaterial0;
	public GameObject prefabInputA0;
	public GameObject prefabInputB0;
	public GameObject prefabInputC0;
	
	public GameObject prefabCharacter1;
	public Material prefabMaterial1;
	public GameObject prefabInputA1;
	public GameObject prefabInputB1;
	public GameObject prefabInputC1;
	
	public GameObject prefabCharacter2;
	public Material prefabMaterial2;
	public GameObject prefabInputA2;
	public GameObject prefabInputB2;
	public GameObject prefabInputC2;
	
	public GameObject prefabCharacter3;
	public Material prefabMaterial3;
	public GameObject prefabInputA3;
	public GameObject prefabInputB3;
	public GameObject prefabInputC3;
	
	private int lives;
	private int totalCoins;
	private int totalCrystals;
	private int totalScore;
	
	/// <summary>
	/// Only the first currentPlayers entries are in use; InitPlayerInfo and the heart methods never
	/// touch the rest.
	/// </summary>
	public SPlayerInformation[] aPlayerInfo = new SPlayerInformation[numberOfPlayers];
	
	[HideInInspector]
	public bool isPaused = false;
	
	private GAMESTATUS gameStatus = GAMESTATUS.NONE;
	public GAMESTATUS GameStatus {get {return gameStatus; } }
	
	/// <summary>
	/// Indexed from 0, so world N of the game lives in entry N-1; entries past numWorlds stay
	/// default.
	/// </summary>
	public SWorldInformation[] aWorldInfo = new SWorldInformation[maxWorlds];
	public SLevelInformation[,] aLevelInfo = new SLevelInformation[maxWorlds,maxLevels];

	public SGameSlotInfo[] aGameSlotUsed = new SGameSlotInfo[numberOfGameSlots];
	
	//Fading
	public Texture2D fadeTexture;
	
	public float fadeTime = 0.5f;
	enum FADEMODE
	{
		NONE = 0,
		IN,
		OUT
	}
	FADEMODE fadeMode = FADEMODE.IN;
	/// <summary>
	/// Starts above 1; the first fade-in step clamps it back to 1, so the first scene starts
	/// covered and then fades in.
	/// </summary>
	float fadeAlpha = 2.0f;
	/// <summary>
	/// GUI.depth is set to this before drawing; lower depth values are drawn on top, so the fade
	/// texture covers other OnGUI output.
	/// </summary>
	int fadeDepth = -1000;
	string fadeScene = string.Empty;
	bool fadeDoFadeOut = true;
	bool fadeStopMusic = false;
	GAMESTATUS fadeNextGameStatus;
	/// <summary>
	/// Menu screen index passed to MenuManager.Open when the fade reaches the scene load; gameplay
	/// scenes pass MENUSCREEN.NONE.
	/// </summary>
	int fadeOpenMenuIndex = -1;
	
	bool fadeNextDisabled;
	
	/// <summary>
	/// Real time of the previous OnGUI call; 0 means no call yet, so the first call draws without
	/// advancing the fade.
	/// </summary>
	float lastTimeSinceStartUpGUI = 0.0f;
	
	/// <summary>
	/// After any scene load is triggered, Update ignores input for this many real seconds;
	/// timeRemainingIgnoreInput counts down to 0.
	/// </summary>
	private float ignoreInputTime = 1.0f;
	private float timeRemainingIgnoreInput = 0.0f;
	
	public int CurrentGameSlot {get {return currentGameSlot; } }
	public int CurrentPlayers {get {return currentPlayers; } }
	public int CurrentWorldIndex {get {return currentWorldIndex; } }
	public string CurrentWorldName {get {return currentWorldName; } }
	public int CurrentLevelIndex {get {return currentLevelIndex; } }
	public string CurrentLevelName {get {return currentLevelName; } }
	public int CurrentLevelTimeBest {get {return currentLevelTimeBest; } }
	public int CurrentLevelScoreBest {get {return currentLevelScoreBest; } }
	public int CurrentLevelCoinsBest {get {return currentLevelCoinsBest; } }
	public bool[] CurrentLevelCrystalsBest {get {return aCurrentLevelCrystalsBest; } }
	public int CurrentContinue {get {return currentContinue; } }
	public int NumWorldsUnlocked {get {return numWorldsUnlocked; } }
	
	public int Lives {get {return lives; } }
	public int TotalCoins {get {return totalCoins; } }
	public int TotalCrystals {get {return totalCrystals; } }
	public int TotalScore {get {return totalScore; } }
	
	
	/// <summary>
	/// Detaching from the parent is needed because DontDestroyOnLoad only keeps root objects alive
	/// across scene loads.
	/// </summary>
	void Awake()
	{
		transform.parent = null;
		
		instance = this;
		DontDestroyOnLoad(gameObject);
		
		gameStatus = GAMESTATUS.NONE;
	}

	/// <summary>
	/// Builds the tables from child objects named "World_1", "World_2" and so on, each holding
	/// "Level_1", "Level_2" and so on. Scanning stops at the first missing name or missing
	/// component, so numbering must have no gaps: with World_1, World_2 and World_4 present, only
	/// two worlds are loaded.
	/// </summary>
	void Start()
	{
		if( InitCharacterPrefabs() == false )
		{
			Debug.Log ("GameManager: Start(): InitCharacterPrefabs() failed!" );
		}
		
		// init worlds and levels based on world and level info objects of scene
		numWorlds = 0;
		
		for( int i=0; i<maxWorlds; i++ )
		{
			string worldObjectName = "World_" + (i+1);
			Transform tr = transform.Find( worldObjectName );
			
			if( tr == null )
			{
				break;
			}
			
			WorldInfo worldInfo = tr.GetComponent<WorldInfo>();
			
			if( worldInfo == null )
			{
				break;
			}
			
			aWorldInfo[i].name = worldInfo.name;
			aWorldInfo[i].scene = worldInfo.scene;
			aWorldInfo[i].unlocked = false;
			aWorldInfo[i].unlockedFresh = false;
			aWorldInfo[i].coinsRequired = worldInfo.coinsRequired;
			aWorldInfo[i].crystalsRequired = worldInfo.crystalsRequired;
			aWorldInfo[i].numLevels = 0;
			aWorldInfo[i].finished = false;
			aWorldInfo[i].coins = 0;
			aWorldInfo[i].crystals = 0;
			aWorldInfo[i].time = 0;
			aWorldInfo[i].score = 0;			
			
			for( int j=0; j<maxLevels; j++ )
			{
				string levelObjectName = "Level_" + (j+1);
				Transform tl = tr.Find( levelObjectName );
				
				if( tl == null )
				{
					break;
				}
				
				LevelInfo levelInfo = tl.GetComponent<LevelInfo>();
				
				if( levelInfo == null )
				{
					break;
				}
				
				aLevelInfo[i,j].name = levelInfo.name;
				aLevelInfo[i,j].scene = levelInfo.scene;
				aLevelInfo[i,j].finished = false;
				aLevelInfo[i,j].coins = 0;
				aLevelInfo[i,j].aCrystals = new bool[LevelManager.numberOfCrystals];
				
				// Every level gets its own crystal array here; later code writes into these arrays
				// instead of replacing them.
				for( int k=0; k<LevelManager.numberOfCrystals; k++ )
				{
					aLevelInfo[i,j].aCrystals[k] = false;
				}
				
				// 999 is the worst time, so the first finished run always replaces it through
				// Mathf.Min.
				aLevelInfo[i,j].time = 999;
				aLevelInfo[i,j].score = 0;
				aLevelInfo[i,j].unlocked = false;
				aLevelInfo[i,j].unlockedFresh = false;
				aLevelInfo[i,j].coinsRequired = levelInfo.coinsRequired;
				aLevelInfo[i,j].crystalsRequired = levelInfo.crystalsRequired;
				
				aWorldInfo[i].numLevels++;
			}
			
			numWorlds++;
		}
		
		// Slot texts are set before the main menu opens so the slot screen already shows them.
		UpdateSlotInfos();
		OpenMenuMain();
	}

	/// <summary>
	/// Input is ignored while the post-load timer runs or while the current level is leaving its
	/// scene.
	/// </summary>
	void Update()
	{
		timeRemainingIgnoreInput = Mathf.Max(0, timeRemainingIgnoreInput - Time.deltaTime );
		
		// not shortly after a scene was loaded
		if( timeRemainingIgnoreInput > 0 )
		{
			return;
		}
		
		// not while level is finishing
		if( LevelManager.instance && LevelManager.instance.sceneLeavingTriggered )
		{
			return;
		}
		
		// Escape quits only on the start screen of the main menu and is ignored in every other
		// state; because of the else-if chain, holding Escape also blocks the start and jump
		// buttons.
		if( Input.GetKey( KeyCode.Escape ) )
		{
			if( gameStatus == GAMESTATUS.MENU_MAIN )
			{
				if( MenuManager.instance && MenuManager.instance.currentScreen == (int)MenuActions.MENUSCREEN.START )
				{
					Application.Quit();
				}
			}
		}
		else if( InputManager.instance.IsButtonDown( "start" ) )
		{
			if( gameStatus == GAMESTATUS.GAME_WORLD )
			{
				OpenMenuWorld();
			}
			else if( gameStatus == GAMESTATUS.GAME_LEVEL )
			{
				OpenMenuLevel ();
			}
			else if( gameStatus == GAMESTATUS.TITLE )
			{
				OpenMenuMain();
			}
		}
		else if( InputManager.instance.IsButtonDown( "jump" ) )
		{
			if( gameStatus == GAMESTATUS.TITLE )
			{
				OpenMenuMain();
			}
		}
	}

	/// <summary>
	/// The delay is measured in real time, so a pause or unpause can be scheduled even while the
	/// game is already paused.
	/// </summary>
	public void PauseGame( bool paused, float delay )
	{
		if( paused )
		{
			StartCoroutine ("prPauseGame", delay );
		}
		else
		{
			StartCoroutine ("prUnpauseGame", delay );
		}
	}
	
	/// <summary>
	/// Time.realtimeSinceStartup is used because scaled time nearly stops once paused. The time
	/// scale is set to 0.0001 rather than 0, so scaled time still advances very slowly.
	/// </summary>
	IEnumerator prPauseGame( float delay )
	{
		float pauseEndTime = Time.realtimeSinceStartup + delay;
		
		while( Time.realtimeSinceStartup < pauseEndTime ) 
		{
			yield return 0;
		}
		
		isPaused = true;
		Time.timeScale = 0.0001f;
	}
	
	IEnumerator prUnpauseGame( float delay )
	{
		float pauseEndTime = Time.realtimeSinceStartup + delay;
		
		while( Time.realtimeSinceStartup < pauseEndTime ) 
		{
			yield return 0;
		}
		
		isPaused = false;
		Time.timeScale = 1.0f;
	}
	
	private bool InitCharacterPrefabs()
	{
		return true;
	}
	
	/// <summary>
	/// Reads each slot's stored values and writes a summary to the matching button on the slots
	/// screen. A slot whose "used" key is missing reads as 0, which PlayerPrefs returns for absent
	/// keys, so it shows "EMPTY".
	/// </summary>
	private void UpdateSlotInfos()
	{
		for( int i=0; i<numberOfGameSlots; i++ )
		{
			aGameSlotUsed[i].used = GetValueBool( i, "used" );
			aGameSlotUsed[i].score = GetValueInt( i, "score" );
			aGameSlotUsed[i].lives = GetValueInt( i, "lives" );
			aGameSlotUsed[i].year = GetValueInt( i, "year" );
			aGameSlotUsed[i].month = GetValueInt( i, "month" );
			aGameSlotUsed[i].day = GetValueInt( i, "day" );
			aGameSlotUsed[i].hour = GetValueInt( i, "hour" );
			aGameSlotUsed[i].minute = GetValueInt( i, "minute" );
			
			if( aGameSlotUsed[i].used )
			{
				aGameSlotUsed[i].info = string.Empty;
				aGameSlotUsed[i].info += "Lives " + aGameSlotUsed[i].lives;
				aGameSlotUsed[i].info += " | ";
				aGameSlotUsed[i].info += "Score " + aGameSlotUsed[i].score;
				aGameSlotUsed[i].info += " | ";
				// Month, day, hour and minute are padded to two digits, so month 3 shows as 03 and
				// minute 5 as 05.
				aGameSlotUsed[i].info += "Date " + aGameSlotUsed[i].year + "-" + aGameSlotUsed[i].month.ToString().PadLeft(2,'0') + "-" + aGameSlotUsed[i].day.ToString().PadLeft(2,'0');
				aGameSlotUsed[i].info += " | ";
				aGameSlotUsed[i].info += "Time " + aGameSlotUsed[i].hour.ToString().PadLeft(2,'0') + ":" + aGameSlotUsed[i].minute.ToString().PadLeft(2,'0');
			}
			else
			{
				aGameSlotUsed[i].info = "EMPTY";
			}
			
			MenuManager.instance.SetButtonText( (int)MenuActions.MENUSCREEN.SLOTS, i, aGameSlotUsed[i].info );
		}
	}
	
	/// <summary>
	/// Player 0 is always set up; each further player only when currentPlayers is large enough, so
	/// with 2 players entries 2 and 3 keep their old values.
	/// </summary>
	private void InitPlayerInfo()
	{
		aPlayerInfo[0].character = PLAYERCHARACTER.PC_CHARACTER0;
		aPlayerInfo[0].hearts = initialHearts;
		aPlayerInfo[0].isDead = false;
		aPlayerInfo[0].timeLeftLosingHeart = 0;

		if( currentPlayers > 1 )
		{
			aPlayerInfo[1].character = PLAYERCHARACTER.PC_CHARACTER1;
			aPlayerInfo[1].hearts = initialHearts;
			aPlayerInfo[1].isDead = false;
			aPlayerInfo[1].timeLeftLosingHeart = 0;
		}
		
		if( currentPlayers > 2 )
		{
			aPlayerInfo[2].character = PLAYERCHARACTER.PC_CHARACTER2;
			aPlayerInfo[2].hearts = initialHearts;
			aPlayerInfo[2].isDead = false;
			aPlayerInfo[2].timeLeftLosingHeart = 0;
		}
		
		if( currentPlayers > 3 )
		{
			aPlayerInfo[3].character = PLAYERCHARACTER.PC_CHARACTER3;
			aPlayerInfo[3].hearts = initialHearts;
			aPlayerInfo[3].isDead = false;
			aPlayerInfo[3].timeLeftLosingHeart = 0;
		}
	}
	
	/// <summary>
	/// Resets all progress to a fresh game. LoadGame then overwrites it if the selected slot has
	/// data, so this must run first.
	/// </summary>
	private void InitNewGame()
	{
		InitPlayerInfo();
		
		lives = initialLives;
		totalScore = 0;
		totalCoins = 0;
		totalCrystals = 0;
		
		for( int i=0; i<numWorlds; i++ )
		{
			aWorldInfo[i].unlocked = false;
			aWorldInfo[i].finished = false;
			
			for( int j=0; j<aWorldInfo[i].numLevels; j++ )
			{
				aLevelInfo[i,j].unlocked = false;
				aLevelInfo[i,j].finished = false;
				aLevelInfo[i,j].time = 999;
				aLevelInfo[i,j].score = 0;
				aLevelInfo[i,j].coins = 0;
				// int.MaxValue marks "no result yet" so Mathf.Min in LevelCompleted takes the
				// first real count.
				aLevelInfo[i,j].heartsLost = int.MaxValue;
				aLevelInfo[i,j].livesLost = int.MaxValue;
				
				for( int k=0; k<LevelManager.numberOfCrystals; k++ )
				{
					aLevelInfo[i,j].aCrystals[k] = false;
				}
			}
		}
		
		currentContinue = 0;
		
		gameStatus = GAMESTATUS.GAME_INIT;

		// World 1 with level 0, the start position when no save is loaded.
		currentWorldIndex = 1;
		currentLevelIndex = 0;
	}
	
	/// <summary>
	/// Save keys are the slot number and the key joined by underscores, e.g. slot 1 and "lives"
	/// give "1_lives". The overloads below add world and level indices, e.g. slot 1, world 0, level
	/// 2, "time" give "1_0_2_time".
	/// </summary>
	private bool GetValueBool( int gameSlot, string key )
	{
		// Any stored non-zero integer counts as true; a missing key reads as 0 and thus false.
		return ( PlayerPrefs.GetInt( gameSlot + "_" + key ) != 0 );
	}
	
	private bool GetValueBool( int gameSlot, int worldIndex, int levelIndex, string key )
	{
		return ( PlayerPrefs.GetInt( gameSlot + "_" + worldIndex + "_" + levelIndex + "_" + key ) != 0 );
	}
	
	private int GetValueInt( int gameSlot, string key )
	{
		return PlayerPrefs.GetInt( gameSlot + "_" + key );
	}
	
	private int GetValueInt( int gameSlot, int worldIndex, int levelIndex, string key )
	{
		return PlayerPrefs.GetInt( gameSlot + "_" + worldIndex + "_" + levelIndex + "_" + key ); 
	}
	
	private float GetValueFloat( int gameSlot, string key )
	{
		return PlayerPrefs.GetFloat( gameSlot + "_" + key );
	}
	
	private string GetValueString( int gameSlot, string key )
	{
		return PlayerPrefs.GetString( gameSlot + "_" + key );
	}
	
	private void SetValueBool( int gameSlot, string key, bool value )
	{
		// Booleans are stored as 1 or 0 because PlayerPrefs has no boolean type.
		PlayerPrefs.SetInt( gameSlot + "_" + key, value ? 1 : 0 );
	}
	
	private void SetValueBool( int gameSlot, int worldIndex, int levelIndex, string key, bool value )
	{
		PlayerPrefs.SetInt( gameSlot + "_" + worldIndex + "_" + levelIndex + "_" + key, value ? 1 : 0 );
	}
	
	private void SetValueInt( int gameSlot, string key, int value )
	{
		PlayerPrefs.SetInt( gameSlot + "_" + key, value );
	}
	
	private void SetValueInt( int gameSlot, int worldIndex, int levelIndex, string key, int value )
	{
		PlayerPrefs.SetInt( gameSlot + "_" + worldIndex + "_" + levelIndex + "_" + key, value ); 
	}
	
	private void SetValueFloat( int gameSlot, string key, float value )
	{
		PlayerPrefs.SetFloat( gameSlot + "_" + key, value );
	}
	
	private void SetValueString( int gameSlot, string key, string value )
	{
		PlayerPrefs.SetString( gameSlot + "_" + key, value );
	}
	
	private void SaveValues()
	{
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Loads the current slot into the tables; an unused slot returns early and keeps the fresh
	/// state from InitNewGame. Totals are read here but LoadWorldScene recomputes them from the
	/// level results.
	/// </summary>
	private void LoadGame()
	{
		if( aGameSlotUsed[currentGameSlot].used == false )
		{
			return;
		}
		
		lives = GetValueInt( currentGameSlot, "lives" );
		totalScore = GetValueInt( currentGameSlot, "score" );
		totalCoins = GetValueInt( currentGameSlot, "coins" );
		totalCrystals = GetValueInt( currentGameSlot, "crystals" );
		
		// Reset so that, if no level is finished, StartGame sees 0 and falls back to world 1.
		currentWorldIndex = 0;
		
		for( int i=0; i<numWorlds; i++ )
		{
			// World-wide values use -1 as the level index in the key, e.g. "0_2_-1_unlocked" for
			// slot 0, world index 2.
			aWorldInfo[i].unlocked = GetValueBool( currentGameSlot, i, -1, "unlocked" );
			
			for( int j=0; j<aWorldInfo[i].numLevels; j++ )
			{
				aLevelInfo[i,j].unlocked = GetValueBool( currentGameSlot, i, j, "unlocked" );
				aLevelInfo[i,j].finished = GetValueBool( currentGameSlot, i, j, "finished" );
				
				if( aLevelInfo[i,j].finished )
				{
					// Becomes the one-based number of the last world with any finished level, e.g.
					// a finished level in table row 1 gives world 2.
					currentWorldIndex = i+1;
				}
				
				aLevelInfo[i,j].time = GetValueInt( currentGameSlot, i, j, "time" );
				aLevelInfo[i,j].score = GetValueInt( currentGameSlot, i, j, "score" );
				aLevelInfo[i,j].coins = GetValueInt( currentGameSlot, i, j, "coins" );
				
				for( int k=0; k<LevelManager.numberOfCrystals; k++ )
				{
					// One key per crystal, "crystal0", "crystal1" and so on.
					aLevelInfo[i,j].aCrystals[k] = GetValueBool( currentGameSlot, i, j, "crystal" + k );
				}
			}
		}
		
		gameStatus = GAMESTATUS.GAME_LOAD;
	}
	
	/// <summary>
	/// Writes the whole game state of the current slot, then flushes PlayerPrefs to disk and
	/// refreshes the slot texts. Level results are written from the tables, so they must already be
	/// updated by LevelCompleted.
	/// </summary>
	private void SaveGame()
	{
		SetValueBool( currentGameSlot, "used", true );
		
		// The current local date and time are stored for the slot summary shown by
		// UpdateSlotInfos.
		SetValueInt( currentGameSlot, "year", System.DateTime.Now.Year );
		SetValueInt( currentGameSlot, "month", System.DateTime.Now.Month );
		SetValueInt( currentGameSlot, "day", System.DateTime.Now.Day );
		SetValueInt( currentGameSlot, "hour", System.DateTime.Now.Hour );
		SetValueInt( currentGameSlot, "minute", System.DateTime.Now.Minute );
		
		SetValueInt( currentGameSlot, "lives", lives );
		SetValueInt( currentGameSlot, "score", totalScore );
		SetValueInt( currentGameSlot, "coins", totalCoins );
		SetValueInt( currentGameSlot, "crystals", totalCrystals );
		
		for( int i=0; i<numWorlds; i++ )
		{
			SetValueBool( currentGameSlot, i, -1, "unlocked", aWorldInfo[i].unlocked );
			
			for( int j=0; j<aWorldInfo[i].numLevels; j++ )
			{
				SetValueBool( currentGameSlot, i, j, "unlocked", aLevelInfo[i,j].unlocked );
				SetValueBool( currentGameSlot, i, j, "finished", aLevelInfo[i,j].finished );
				SetValueInt( currentGameSlot, i, j, "time", aLevelInfo[i,j].time );
				SetValueInt( currentGameSlot, i, j, "score", aLevelInfo[i,j].score );
				SetValueInt( currentGameSlot, i, j, "coins", aLevelInfo[i,j].coins );
				
				for( int k=0; k<LevelManager.numberOfCrystals; k++ )
				{
					SetValueBool( currentGameSlot, i, j, "crystal" + k, aLevelInfo[i,j].aCrystals[k] );
				}
			}
		}
		
		SaveValues();
		UpdateSlotInfos();
	}
	
	public void QuitApplication()
	{
		Debug.Log( "GameManager: QuitApplication()" );
		Application.Quit();
	}
	
	/// <summary>
	/// Order matters: InitNewGame resets everything, LoadGame fills in saved progress, and
	/// LoadWorldScene then recomputes totals and unlocks before loading the world.
	/// </summary>
	public void StartGame()
	{
		Debug.Log( "GameManager: StartGame()" );
		
		InitNewGame();
		LoadGame();
		
		if( currentWorldIndex == 0 )
		{
			currentWorldIndex = 1;
		}
		
		Debug.Log( "currentWorldIndex: " + currentWorldIndex );
		
		LoadWorldScene( currentWorldIndex, currentLevelIndex );
	}
	
	public void QuitCurrentGame()
	{
		Debug.Log( "GameManager: QuitCurrentGame()" );
		
		SaveGame();
		OpenMenuMain();
	}
	
	/// <summary>
	/// Only the "used" flag is cleared; other keys of the slot stay in PlayerPrefs, but LoadGame
	/// skips a slot that is not marked used and the next SaveGame overwrites them.
	/// </summary>
	public void ResetSlot( int gameSlot )
	{
		if( gameSlot < 0 || gameSlot > (numberOfGameSlots-1) )
		{
			Debug.Log( "ERROR: GameManager: ResetSlot(): slot index not available: " + gameSlot );
			return;
		}
		
		SetValueBool ( gameSlot, "used", false );
		aGameSlotUsed[gameSlot].used = false;

		UpdateSlotInfos();
	}
	
	public void ReturnToWorld()
	{
		Debug.Log( "GameManager: ReturnToWorld()" );
		
		LoadWorldScene( currentWorldIndex, currentLevelIndex );
	}
	
	/// <summary>
	/// With a reload, the fade-out is skipped when the menu scene is already active, since the
	/// screen is then the menu anyway. Without a forced reload outside the menu scene, the menu is
	/// opened over the current scene and the game is unpaused.
	/// </summary>
	public void OpenMenuMain( bool forceLoadMenuScene=true )
	{
		bool menuSceneActive = SceneManager.GetActiveScene().name.Equals( "Menu" );
		
		if( forceLoadMenuScene || menuSceneActive )
		{
			FadeToScene( "Menu", !menuSceneActive, true, (int)MenuActions.MENUSCREEN.START, GAMESTATUS.MENU_MAIN );
		}
		else
		{
			MenuManager.instance.Open( (int)MenuActions.MENUSCREEN.START, string.Empty );
			PauseGame( false, 0 );
			
			gameStatus = GAMESTATUS.MENU_MAIN;
		}
	}
	
	public void CloseMenuMain()
	{
		// Unpausing waits for MenuManager.closeMenuTime so the game resumes only after the menu
		// has closed.
		PauseGame( false, MenuManager.closeMenuTime );
		MenuManager.instance.Close();
		
		gameStatus = GAMESTATUS.NONE;
	}
	
	/// <summary>
	/// Pausing starts with no delay here, while closing resumes only after closeMenuTime.
	/// </summary>
	public void OpenMenuLevel()
	{
		PauseGame( true, 0 );
		MenuActions.instance.OpenMenuLevel();
		
		gameStatus = GAMESTATUS.MENU_LEVEL;
	}
	
	public void CloseMenuLevel()
	{
		MenuManager.instance.Close();
		PauseGame( false, MenuManager.closeMenuTime );
		
		gameStatus = GAMESTATUS.GAME_LEVEL;
	}
	
	public void OpenMenuWorld()
	{
		PauseGame( true, 0 );
		MenuActions.instance.OpenMenuWorld();
		
		gameStatus = GAMESTATUS.MENU_WORLD;
	}
	
	public void CloseMenuWorld()
	{
		MenuManager.instance.Close();
		PauseGame( false, MenuManager.closeMenuTime );
		
		gameStatus = GAMESTATUS.GAME_WORLD;
	}
	
	/// <summary>
	/// Indices are one-based. Copies the level's best results into the current fields before the
	/// fade starts, so the level scene can read them as soon as it loads.
	/// </summary>
	public void LoadLevelScene( int worldIndex, int levelIndex )
	{
		// numWorlds is unsigned, so this compares the index against the number of worlds found by
		// Start.
		if( worldIndex > numWorlds )
		{
			Debug.Log( "ERROR: GameManager: LoadLevelScene: world index to high: " + worldIndex );
			return;
		}
		
		if( levelIndex > aWorldInfo[worldIndex-1].numLevels )
		{
			Debug.Log( "ERROR: GameManager: LoadLevelScene: level index to high: " + levelIndex );
			return;
		}
		
		currentLevelScene = aLevelInfo[worldIndex-1,levelIndex-1].scene;
		currentLevelName = aLevelInfo[worldIndex-1,levelIndex-1].name;
		currentLevelTimeBest = aLevelInfo[worldIndex-1,levelIndex-1].time;
		currentLevelScoreBest = aLevelInfo[worldIndex-1,levelIndex-1].score;
		currentLevelCoinsBest = aLevelInfo[worldIndex-1,levelIndex-1].coins;
		for( int i=0; i<LevelManager.numberOfCrystals; i++ )
		{
			aCurrentLevelCrystalsBest[i] = aLevelInfo[worldIndex-1,levelIndex-1].aCrystals[i];
		}
		
		FadeToScene( currentLevelScene, true, true, (int)MenuActions.MENUSCREEN.NONE, GAMESTATUS.GAME_LEVEL );
		
		// These are set right after the fade coroutine is started; it first yields before loading
		// the scene, so they are in place before the new scene runs.
		currentContinue = 0;
		currentWorldIndex = worldIndex;
		currentLevelIndex = levelIndex;
		
		timeRemainingIgnoreInput = ignoreInputTime;
	}
	
	/// <summary>
	/// Reloads the active scene and keeps the current mode: world status stays world, anything else
	/// becomes level status.
	/// </summary>
	public void RestartLevelOrWorld()
	{
		string activeSceneName = SceneManager.GetActiveScene().name;
	 
		if( gameStatus == GAMESTATUS.GAME_WORLD )
		{
			FadeToScene( activeSceneName, true, true, (int)MenuActions.MENUSCREEN.NONE, GAMESTATUS.GAME_WORLD );
		}
		else
		{
			FadeToScene( activeSceneName, true, true, (int)MenuActions.MENUSCREEN.NONE, GAMESTATUS.GAME_LEVEL );
		}
		
		timeRemainingIgnoreInput = ignoreInputTime;
	}
	
	/// <summary>
	/// Same index setup as LoadWorldScene, but without recomputing stats or loading a scene. The
	/// world index is one-based; level index 0 is allowed.
	/// </summary>
	public bool SetWorldIndex( int worldIndex, int levelIndex=0 )
	{
		if( worldIndex < 1 || levelIndex < 0 )
		{
			return false;
		}
		
		currentWorldIndex = worldIndex;
		currentLevelIndex = levelIndex;
		currentContinue = currentLevelIndex;
		currentWorldScene = aWorldInfo[currentWorldIndex-1].scene;
		currentWorldName = aWorldInfo[currentWorldIndex-1].name;
		
		return true;
	}
	
	/// <summary>
	/// Besides loading, this is where totals, unlocks and the stats screen are refreshed, in this
	/// order, because unlocking reads the totals just recomputed. Returns false without changes
	/// when worldIndex is below 1 or levelIndex is negative.
	/// </summary>
	public bool LoadWorldScene( int worldIndex, int levelIndex )
	{
		if( worldIndex < 1 || levelIndex < 0 )
		{
			return false;
		}
		
		currentWorldIndex = worldIndex;
		currentLevelIndex = levelIndex;
		currentContinue = currentLevelIndex;
		currentWorldScene = aWorldInfo[currentWorldIndex-1].scene;
		currentWorldName = aWorldInfo[currentWorldIndex-1].name;
		
		UpdateTotalStats();
		UnlockLevels();
		UpdateMenuOverview();
		
		FadeToScene( currentWorldScene, true, true, (int)MenuActions.MENUSCREEN.NONE, GAMESTATUS.GAME_WORLD );
		
		timeRemainingIgnoreInput = ignoreInputTime;
		
		return true;
	}

	/// <summary>
	/// Only players up to currentPlayers are checked; with no players in use the result is true.
	/// </summary>
	public bool AreAllPlayersDead()
	{
		bool allDead = true;

		for( int i=0; i<currentPlayers; i++ )
		{
			if( aPlayerInfo[i].isDead == false )
			{
				allDead = false;
			}
		}

		return allDead;
	}

	/// <summary>
	/// Lowers each positive counter by one per call, not by elapsed time, so the caller sets the
	/// rate.
	/// </summary>
	public void ReduceTimeLeftLosingHeart()
	{
		for( int i=0; i<currentPlayers; i++ )
		{
			if( aPlayerInfo[i].timeLeftLosingHeart > 0 )
			{
				aPlayerInfo[i].timeLeftLosingHeart--;
			}
		}
	}

	public void EventTriggered( GAMEEVENT eGameEvent, Collider collider )
	{
		switch( eGameEvent )
		{
			case GAMEEVENT.NONE:
			{
				
			}
			break;
		}
	}
	
	/// <summary>
	/// Runs the fade that FadeToSceneCoroutine controls through fadeMode. Each call moves alpha by
	/// the real time since the last call divided by fadeTime, e.g. with fadeTime 0.5 a 0.1-second
	/// gap changes alpha by 0.2. Real time keeps the fade moving while the time scale is near zero.
	/// </summary>
	void OnGUI()
	{
		if( fadeTexture == null )
		{
			return;
		}
		
		if( lastTimeSinceStartUpGUI > 0 )
		{
			float fadeTimeDelta = Time.realtimeSinceStartup - lastTimeSinceStartUpGUI;
			
			if( fadeMode == FADEMODE.IN )
			{
				fadeAlpha = Mathf.Clamp01( fadeAlpha - ((fadeTimeDelta) / fadeTime) );
				
				// Once fully clear or fully covered, the mode goes to NONE and the alpha stays
				// where it is until the coroutine sets a new mode.
				if( fadeAlpha == 0.0f )
				{
					fadeMode = FADEMODE.NONE;
				}
			}
			else if( fadeMode == FADEMODE.OUT )
			{
				fadeAlpha = Mathf.Clamp01( fadeAlpha + ((fadeTimeDelta) / fadeTime) );
				
				if( fadeAlpha == 1.0f )
				{
					fadeMode = FADEMODE.NONE;
				}
			}
		}
		
		if( fadeNextDisabled == false )
		{
			GUI.color = new Vector4(1.0f, 1.0f, 1.0f, fadeAlpha );
			
			GUI.depth = fadeDepth;
			
			GUI.DrawTexture( new Rect( 0.0f, 0.0f, Screen.width, Screen.height ), fadeTexture );
		}
		
		lastTimeSinceStartUpGUI = Time.realtimeSinceStartup;
	}
	
	/// <summary>
	/// Stores the request in the fade fields and restarts the coroutine; stopping it by name first
	/// means a new request cancels one still running instead of running two at once.
	/// </summary>
	private void FadeToScene( string scene, bool doFadeOut, bool stopMusic,
		int openMenuIndex, GAMESTATUS nextGameStatus )
	{
		fadeScene = scene;
		fadeDoFadeOut = doFadeOut;
		fadeStopMusic = stopMusic;
		fadeOpenMenuIndex = openMenuIndex;
		fadeNextGameStatus = nextGameStatus;
		
		StopCoroutine( "FadeToSceneCoroutine" );
		StartCoroutine( "FadeToSceneCoroutine" );
	}
	
	/// <summary>
	/// Sequence: fade out music and screen for fadeTime, force full cover, open the requested menu,
	/// load the scene, wait fadeTime, set the next status, schedule unpause after fadeTime, then
	/// fade in. All waits use real seconds so they work while paused.
	/// </summary>
	IEnumerator FadeToSceneCoroutine()
	{
		if( fadeStopMusic )
		{
			AudioManager.instance.FadeOutCurrentMusic( fadeTime  );
		}
		
		if( fadeDoFadeOut )
		{
			fadeMode = FADEMODE.OUT;
			yield return StartCoroutine( HelperFunctions.WaitForRealSeconds( fadeTime ) );
		}
		
		// Forced to 1 so the screen is fully covered during the load even when the fade-out was
		// skipped.
		fadeAlpha = 1.0f;
		yield return null;
		
		MenuManager.instance.Open( fadeOpenMenuIndex, string.Empty );
		SceneManager.LoadScene( fadeScene );
		
		yield return StartCoroutine( HelperFunctions.WaitForRealSeconds( fadeTime ) );
		
		gameStatus = fadeNextGameStatus;
		
		PauseGame( false, fadeTime );
		
		yield return null;
		
		fadeAlpha = 1.0f;
		fadeMode = FADEMODE.IN;
		yield return StartCoroutine( HelperFunctions.WaitForRealSeconds( fadeTime ) );
		
		// Set to exactly 0 at the end in case the GUI fade stopped just short of clear.
		fadeAlpha = 0.0f;
		fadeNextDisabled = false;
		
		yield return null;
	}
	
	/// <summary>
	/// In shared mode each entry holds the whole pool, e.g. initialHearts 1 with 3 players gives 3
	/// hearts in every entry.
	/// </summary>
	public void PlayerInitHearts()
	{
		if( commonHearts )
		{
			for( int i=0; i<currentPlayers; i++ )
			{
				aPlayerInfo[i].hearts = initialHearts * currentPlayers;
				aPlayerInfo[i].isDead = false;
			}
		}
		else
		{
			for( int i=0; i<currentPlayers; i++ )
			{
				aPlayerInfo[i].hearts = initialHearts;
				aPlayerInfo[i].isDead = false;
			}
		}
	}
	
	/// <summary>
	/// Hearts stop at -1; in shared mode every entry is lowered, so they stay equal and playerIndex
	/// is not used.
	/// </summary>
	public void PlayerLoseHeart( int playerIndex )
	{
		if( commonHearts )
		{
			for( int i=0; i<currentPlayers; i++ )
			{
				aPlayerInfo[i].hearts = Mathf.Max( aPlayerInfo[i].hearts - 1, -1 );
			}
		}
		else
		{
			aPlayerInfo[playerIndex].hearts = Mathf.Max( aPlayerInfo[playerIndex].hearts - 1, -1 );
		}
	}
	
	/// <summary>
	/// A count of -1 is first raised to 0, so gaining a heart always ends at 1 or more. The result
	/// is capped by GetPlayerMaxHearts, e.g. shared mode with maxHearts 2 and 2 players caps at 4.
	/// </summary>
	public void PlayerGainHeart( int playerIndex )
	{
		if( commonHearts )
		{
			for( int i=0; i<currentPlayers; i++ )
			{
				if( aPlayerInfo[i].hearts < 0 )
				{
					aPlayerInfo[i].hearts = 0;
				}
				
				aPlayerInfo[i].hearts = Mathf.Min( aPlayerInfo[i].hearts + 1, GetPlayerMaxHearts() );
			}
		}
		else
		{
			if( aPlayerInfo[playerIndex].hearts < 0 )
			{
				aPlayerInfo[playerIndex].hearts = 0;
			}
			
			aPlayerInfo[playerIndex].hearts = Mathf.Min( aPlayerInfo[playerIndex].hearts + 1, GetPlayerMaxHearts() );
		}
	}
	
	/// <summary>
	/// Lives below 0 jump to 1 rather than 0, so a life gained after running out leaves one life.
	/// </summary>
	public void PlayerGainLife( int playerIndex )
	{
		if( lives < 0 )
		{
			lives = 1;
		}
		else
		{
			lives++;
		}
	}
	
	public void PlayerLoseLife( int playerIndex )
	{
		AudioManager.instance.PlaySound( "LifeLost2D", false, false, null, false, 100 );
		
		// Lives stop at -1, which is below the 0 that PlayerGainLife uses to restart from 1.
		lives = Mathf.Max( -1, lives - 1 );
	}
	
	/// <summary>
	/// In shared mode the cap scales with the number of players, matching the pooled heart count of
	/// PlayerInitHearts.
	/// </summary>
	public int GetPlayerMaxHearts()
	{
		if( commonHearts )
		{
			return maxHearts * currentPlayers;
		}
		else
		{
			return maxHearts;
		}
	}
	
	/// <summary>
	/// Takes zero-based indices, unlike the one-based current indices. The struct is returned as a
	/// copy, but its aCrystals array is the same object as in the table.
	/// </summary>
	public SLevelInformation GetLevelInformation( int worldIndex, int levelIndex )
	{
		return aLevelInfo[worldIndex,levelIndex];
	}

	public SWorldInformation GetWorldInformation( int worldIndex )
	{
		return aWorldInfo[worldIndex];
	}

	public SLevelInformation GetLevelInformationCurrent()
	{
		// Current indices are one-based, hence the minus one; currentLevelIndex 0 would give row
		// index -1.
		return aLevelInfo[currentWorldIndex-1,currentLevelIndex-1];
	}
	
	public string GetCurrentWorldName()
	{
		return currentWorldName;
	}
	
	/// <summary>
	/// Returns an empty string when no valid world is current, otherwise the name set by the last
	/// LoadLevelScene.
	/// </summary>
	public string GetCurrentLevelName()
	{
		if( currentWorldIndex < 1 || currentWorldIndex > numWorlds )
		{
			return string.Empty;
		}
		
		return currentLevelName;
	}
	
	/// <summary>
	/// Indices are one-based; returns false and changes nothing when either is out of range. Each
	/// stat keeps the best value: stored time 999 and a run of 85 give 85, a later run of 120 keeps
	/// 85. Crystals are OR-ed, so one collected stays collected. aCrystals must hold at least
	/// LevelManager.numberOfCrystals entries.
	/// </summary>
	public bool LevelCompleted( int worldIndex, int levelIndex, int time, int score,
		int coins, bool[] aCrystals, int heartsLost, int livesLost )
	{
		if( worldIndex < 1 || worldIndex > numWorlds )
		{
			return false;
		}
		
		if( levelIndex < 1 || levelIndex > aWorldInfo[worldIndex-1].numLevels )
		{
			return false;
		}
		
		aLevelInfo[worldIndex-1,levelIndex-1].finished = true;
		aLevelInfo[worldIndex-1,levelIndex-1].time = Mathf.Min( aLevelInfo[worldIndex-1,levelIndex-1].time, time );
		aLevelInfo[worldIndex-1,levelIndex-1].score = Mathf.Max( aLevelInfo[worldIndex-1,levelIndex-1].score, score );
		aLevelInfo[worldIndex-1,levelIndex-1].coins = Mathf.Max( aLevelInfo[worldIndex-1,levelIndex-1].coins, coins );
		for( int i=0; i<LevelManager.numberOfCrystals; i++ )
		{
			aLevelInfo[worldIndex-1,levelIndex-1].aCrystals[i] |= aCrystals[i];
		}
		aLevelInfo[worldIndex-1,levelIndex-1].heartsLost = Mathf.Min( aLevelInfo[worldIndex-1,levelIndex-1].heartsLost, heartsLost );
		aLevelInfo[worldIndex-1,levelIndex-1].livesLost = Mathf.Min( aLevelInfo[worldIndex-1,levelIndex-1].livesLost, livesLost );
		
		return true;
	}
	
	public bool CurrentLevelCompleted( int time, int score, int coins, bool[] aCrystals,
		int heartsLost, int livesLost )
	{
		return LevelCompleted( currentWorldIndex, currentLevelIndex, time,score, coins, aCrystals, heartsLost, livesLost );
	}
	
	/// <summary>
	/// Unlocks every world and level whose coin and crystal thresholds the totals reach; nothing is
	/// ever locked again. unlockedFresh is true only on the call where the entry first becomes
	/// unlocked, e.g. a world needing 25 coins is fresh on the first call with 30 coins and not
	/// fresh on the next.
	/// </summary>
	public void UnlockLevels()
	{
		for( int i=0; i<numWorlds; i++ )
		{
			if( totalCoins >= aWorldInfo[i].coinsRequired && totalCrystals >= aWorldInfo[i].crystalsRequired )
			{
				if( aWorldInfo[i].unlocked == false )
				{
					aWorldInfo[i].unlockedFresh = true;
				}
				else
				{
					aWorldInfo[i].unlockedFresh = false;
				}
				
				aWorldInfo[i].unlocked = true;
				// Assigned for each qualifying world in order, so it ends as the highest
				// qualifying table index plus one, even if a lower world did not qualify.
				numWorldsUnlocked = i+1;
			}
			
			for( int j=0; j<aWorldInfo[i].numLevels; j++ )
			{
				if( totalCoins >= aLevelInfo[i,j].coinsRequired && totalCrystals >= aLevelInfo[i,j].crystalsRequired )
				{
					if( aLevelInfo[i,j].unlocked == false )
					{
						aLevelInfo[i,j].unlockedFresh = true;
					}
					else
					{
						aLevelInfo[i,j].unlockedFresh = false;
					}
					
					aLevelInfo[i,j].unlocked = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Totals are rebuilt from the per-level best results rather than added to, so replaying a
	/// level never counts twice. Crystals count each true flag, e.g. two levels with two and one
	/// crystals give 3.
	/// </summary>
	public void UpdateTotalStats()
	{
		totalScore = 0;
		totalCoins = 0;
		totalCrystals = 0;
		
		for( int i=0; i<numWorlds; i++ )
		{
			for( int j=0; j<aWorldInfo[i].numLevels; j++ )
			{
				totalScore += aLevelInfo[i,j].score;
				totalCoins += aLevelInfo[i,j].coins;
				for( int k=0; k<LevelManager.numberOfCrystals; k++ )
				{
					if( aLevelInfo[i,j].aCrystals[k] )
					{
						totalCrystals++;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Writes every world title and every level row of the stats screen. Only finished levels show
	/// numbers; unfinished ones show a right-aligned dash and dim crystal icons.
	/// </summary>
	public void UpdateMenuOverview()
	{
		for( int i=0; i<numWorlds; i++ )
		{
			// GetWorldInformation takes a zero-based index while the title shows the one-based
			// world number.
			string title = "World " + (i+1) + " - " + GameManager.instance.GetWorldInformation(i).name;
			MenuManager.instance.SetLabelText( (int)MenuActions.MENUSCREEN.STATS, i, -1, "Text_Title", title );
			
			for( int j=0; j<aWorldInfo[i].numLevels; j++ )
			{
				if( aLevelInfo[i,j].finished )
				{
					MenuManager.instance.SetLabelText( (int)MenuActions.MENUSCREEN.STATS, i, j, "Text_Score",
						aLevelInfo[i,j].score.ToString().PadLeft(7) );
					MenuManager.instance.SetLabelText( (int)MenuActions.MENUSCREEN.STATS, i, j, "Text_Coins",
						aLevelInfo[i,j].coins.ToString().PadLeft(3) );
					MenuManager.instance.SetLabelText( (int)MenuActions.MENUSCREEN.STATS, i, j, "Text_Time",
						aLevelInfo[i,j].time.ToString().PadLeft(3) );
					
					Color col;
					
					// Exactly three crystal flags are read here, each with its own color; a
					// crystal not collected is shown lighter and at half alpha.
					if( aLevelInfo[i,j].aCrystals[0] )
					{
						col = new Vector4( 1.0f, 0.0f, 0.0f, 1.0f );
					}
					else
					{
						col = new Vector4( 1.0f, 0.25f, 0.25f, 0.5f );
					}
					
					MenuManager.instance.SetImageColor( (int)MenuActions.MENUSCREEN.STATS, i, j, "Image_CrystalA", col );
					
					if( aLevelInfo[i,j].aCrystals[1] )
					{
						col = new Vector4( 0.0f, 1.0f, 0.0f, 1.0f );
					}
					else
					{
						col = new Vector4( 0.25f, 1.0f, 0.25f, 0.5f );
					}
					
					MenuManager.instance.SetImageColor( (int)MenuActions.MENUSCREEN.STATS, i, j, "Image_CrystalB", col );
					
					if( aLevelInfo[i,j].aCrystals[2] )
					{
						col = new Vector4( 0.0f, 0.0f, 1.0f, 1.0f );
					}
					else
					{
						col = new Vector4( 0.25f, 0.25f, 1.0f, 0.5f );
					}
					
					MenuManager.instance.SetImageColor( (int)MenuActions.MENUSCREEN.STATS, i, j, "Image_CrystalC", col );
				}
				else
				{
					string dash = "-";
					
					MenuManager.instance.SetLabelText( (int)MenuActions.MENUSCREEN.STATS, i, j, "Text_Score",
						dash.PadLeft(7) );
					MenuManager.instance.SetLabelText( (int)MenuActions.MENUSCREEN.STATS, i, j, "Text_Coins",
						dash.PadLeft(3) );
					MenuManager.instance.SetLabelText( (int)MenuActions.MENUSCREEN.STATS, i, j, "Text_Time",
						dash.PadLeft(3) );
					
					Color col;
					
					col = new Vector4( 1.0f, 0.25f, 0.25f, 0.5f );
					MenuManager.instance.SetImageColor( (int)MenuActions.MENUSCREEN.STATS, i, j, "Image_CrystalA", col );
					
					col = new Vector4( 0.25f, 1.0f, 0.25f, 0.5f );
					MenuManager.instance.SetImageColor( (int)MenuActions.MENUSCREEN.STATS, i, j, "Image_CrystalB", col );
					
					col = new Vector4( 0.25f, 0.25f, 1.0f, 0.5f );
					MenuManager.instance.SetImageColor( (int)MenuActions.MENUSCREEN.STATS, i, j, "Image_CrystalC", col );
				}
			}
		}
	}

	/// <summary>
	/// The value is stored as given and true is returned; InitPlayerInfo and the heart methods read
	/// it afterwards.
	/// </summary>
	public bool SetNumberOfPlayers( int players )
	{
		currentPlayers = players;

		return true;
	}

	/// <summary>
	/// Selects which slot LoadGame and SaveGame use; it must be set before StartGame.
	/// </summary>
	public bool SetGameSlotIndex( int slot )
	{
		currentGameSlot = slot;

		return true;
	}
	
	/// <summary>
	/// Stores the continue point directly; a later LoadWorldScene, SetWorldIndex or LoadLevelScene
	/// overwrites it.
	/// </summary>
	public bool SetContinue( int continuePoint )
	{
		currentContinue = continuePoint;
		
		return true;
	}
}

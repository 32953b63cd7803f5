/*
 * Runs one level or world-map scene. Start swaps any tagged player objects for characters spawned
 * at a matching StartPosition, configures their controllers and the camera, then starts InitScene,
 * which reveals newly unlocked level selectors before player input is enabled. During play, the
 * collision handlers receive an SCollisionParameters (the other collider plus a player index).
 * They update this run's tallies and pass heart and life changes to the GameManager singleton. A
 * positive timeLimit makes a timed level with a once-per-second countdown; zero or less marks a
 * world map, where the HUD drawn in OnGUI shows GameManager totals instead. The currentFinished
 * and sceneLeavingTriggered flags block further gameplay events once the level is won or a scene
 * change is scheduled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour 
{
	/// <summary>
	/// CONTROL_2D makes both the character and its pushable block movement along Vector3.forward
	/// and ignore z pushes; CONTROL_3D leaves restrictMovement off and detects pushes on all three
	/// axes.
	/// </summary>
	public enum CONTROLTYPE
	{
		CONTROL_2D,
		CONTROL_3D
	}
	public CONTROLTYPE controlType;
	public bool alwaysRun = false;
	public GUIText messageText = null;
	public GUISkin guiSkinHUD = null;
	public GameObject prefabPuff;
	public GameObject prefabStellarDust;

	GameManager gameManager = null;
	int validPlayers = 0;
	/// <summary>
	/// Slot i holds the player with index i; a slot stays null when no character could be spawned
	/// for it.
	/// </summary>
	Player[] aPlayer = new Player[4];
	UniversalCameraController mainCameraNew = null;

	/// <summary>
	/// One color per crystal index; the HUD draws crystals not yet found in the same color at alpha
	/// 0.25.
	/// </summary>
	public Color[] aCrystalColors = new Color[3] { new Color (1.0f, 0.0f, 0.0f, 1.0f), new Color (0.0f, 1.0f, 0.0f, 1.0f), new Color (0.0f, 0.0f, 1.0f, 1.0f) };
	/// <summary>
	/// Static, so aCurrentCrystals gets this length when the field is initialized; a timed level
	/// must contain exactly this many Crystal objects or Start pauses the editor.
	/// </summary>
	public static int numberOfCrystals = 3;
	public bool analogInput = true;
	public bool animateRunning = true;
	public string musicName = "";
	/// <summary>
	/// Seconds for a timed level; zero or less turns off the countdown, the crystal check, the
	/// clock bonus and the per-level HUD.
	/// </summary>
	public int timeLimit = 200;

	/// <summary>
	/// These run tallies are reset in Start and handed to GameManager.CurrentLevelCompleted when
	/// the finish is reached.
	/// </summary>
	public int coinsTotal = 0;
	public int currentCoins = 0;
	public int currentScore = 0;
	public int currentTimeLeft = 0;
	public int currentLivesLost = 0;
	public int currentHeartsLost = 0;
	public bool currentFinished = false;
	/// <summary>
	/// Indexed by Crystal.index; Start seeds it from the level's best crystals, so crystals found
	/// in an earlier run stay marked.
	/// </summary>
	public bool[] aCurrentCrystals = new bool[numberOfCrystals];
	private Transform teleporter;

	/// <summary>
	/// Once a restart or a scene return is scheduled, heart and life losses and TimeUp are ignored.
	/// </summary>
	public bool sceneLeavingTriggered = false;

	public enum LEVELEVENT
	{
		LE_NONE
	}

	public static LevelManager instance;

	// Use this for initialization
	void Awake () 
	{
		// A later LevelManager's Awake overwrites this reference, so other scripts reach whichever
		// one woke last.
		LevelManager.instance = this;
	}

	// Use this for initialization
	void Start () 
	{		
		gameManager = GameManager.instance;

		if (AudioManager.instance)
		{
			AudioManager.instance.PlayMusic (musicName, true, 1.0f);
		}

		// no game manager available
		if (gameManager == null)
		{
			Debug.Log ("ERROR: LevelManager: Start(): no GameManager found!");
			// Clearing enabled does not end Start; the remaining checks still run and log every
			// missing reference, and the method returns only after the tallies are reset.
			enabled = false;
		}

		mainCameraNew = FindObjectOfType<UniversalCameraController>();
		// no main camera available
		if (mainCameraNew == null)
		{
			Debug.Log ("ERROR: LevelManager: Start(): no JumpNRunCameraController or UniversalCameraController found!");
			enabled = false;
		}

		if (mainCameraNew)
		{
			// The camera is released before players exist; characters are added and Init is called
			// further down, once CreatePlayers has filled aPlayer.
			mainCameraNew.Release ();
		}
	
		// get the valid players from the game manager
		validPlayers = CreatePlayers ();
		Debug.Log ("LevelManager: Start(): number of valid players: " + validPlayers);

		for (int i = 0; i < validPlayers; i++) 
		{
			// Each spawned player must carry a UniversalController3D, and that controller must
			// have its pushable set.
			UniversalController3D currentController = aPlayer [i].GetComponent<UniversalController3D> ();
			currentController.analogInput = analogInput;
			currentController.alwaysRun = alwaysRun;
			currentController.animateRunning = animateRunning;

			if (controlType == CONTROLTYPE.CONTROL_2D) 
			{
				currentController.restrictMovement = true;
				currentController.forbiddenMovement = Vector3.forward;

				currentController.pushable.restrictMovement = true;
				currentController.pushable.forbiddenMovement = Vector3.forward;
				currentController.pushable.axisAlignedPushes = true;
				currentController.pushable.detectPushesX = true;
				currentController.pushable.detectPushesY = true;
				currentController.pushable.detectPushesZ = false;
			} 
			else 
			{
				currentController.restrictMovement = false;
				// The forbidden axis is still assigned in 3D, but restrictMovement is false on
				// both the controller and the pushable.
				currentController.forbiddenMovement = Vector3.forward;

				currentController.pushable.restrictMovement = false;
				currentController.pushable.forbiddenMovement = Vector3.forward;
				currentController.pushable.axisAlignedPushes = true;
				currentController.pushable.detectPushesX = true;
				currentController.pushable.detectPushesY = true;
				currentController.pushable.detectPushesZ = true;
			}
		}

		if (mainCameraNew) 
		{
			for (int i = 0; i < validPlayers; i++) 
			{
				// All characters are added before Init so the camera starts with the full set.
				mainCameraNew.AddCharacter (aPlayer[i].gameObject, true);
				aPlayer [i].GetComponent<UniversalController3D> ().cameraTransform = mainCameraNew.transform;
			}

			mainCameraNew.Init ();
		}

		// count players
		if (validPlayers < 1) 
		{
			Debug.Log ("ERROR: LevelManager: Start(): no Players found!");
			enabled = false;
		}

		if (messageText == null) 
		{
			Debug.Log ("ERROR: LevelManager: Start(): no GUIText for messages assigned!");
			enabled = false;
		}

		if (guiSkinHUD == null) 
		{
			Debug.Log ("ERROR: LevelManager: Start(): no GUISkin for HUD assigned!");
			enabled = false;
		}

		// Coins are counted before any is collected; the HUD shows currentCoins against this
		// total.
		coinsTotal = GameObject.FindObjectsOfType<Coin> ().Length;
		currentCoins = 0;
		currentTimeLeft = timeLimit;
		currentLivesLost = 0;
		currentHeartsLost = 0;
		currentScore = 0;

		if (enabled == false) 
		{
			Debug.Log ("WARNING: LevelManager: Start(): LevelManager disabled!");
			return;
		}

		// Crystal bookkeeping runs only for timed levels; world maps skip it.
		if (timeLimit > 0) 
		{
			for (int i = 0; i < numberOfCrystals; i++) 
			{
				aCurrentCrystals [i] = gameManager.CurrentLevelCrystalsBest [i];
			}

			Crystal[] aCrystals = GameObject.FindObjectsOfType<Crystal> ();
			// For example, a scene with two Crystal objects logs both, pauses the editor, and
			// restores no crystal state.
			if (aCrystals.Length != numberOfCrystals) 
			{
				Debug.Log ("ERROR: invalid number of crystal objects in this level scene: " + aCrystals.Length);
				for (int i = 0; i < aCrystals.Length; i++) 
				{
					Debug.Log ("Crytal " + i + ": " + aCrystals [i]);
				}
				Debug.Break ();
			} 
			else 
			{
				for (int i = 0; i < numberOfCrystals; i++) 
				{
					// With three crystals the valid indices are 0 to 2; anything else pauses the
					// editor but the loop continues.
					if (aCrystals [i].index < 0 || aCrystals [i].index > numberOfCrystals - 1) 
					{
						Debug.Log ("ERROR: crystal object with invalid index found: " + aCrystals [i]);
						Debug.Break ();
					} 
					else 
					{						
						// A crystal already in the best set is shown as found through SetFound.
						if (aCurrentCrystals [aCrystals [i].index]) 
						{						
							aCrystals [i].SetFound ();
						}
					}
				}
			}
		}

		gameManager.PlayerInitHearts ();
		messageText.enabled = false;
		sceneLeavingTriggered = false;

		if (timeLimit > 0) 
		{
			// First tick after one second, then one per second, until StopGame cancels it.
			InvokeRepeating ("UpdateTime", 1.0f, 1.0f);
		}

		StartCoroutine ("InitScene");
	}

	/// <summary>
	/// Intro sequence. The camera starts 200 units zoomed out and eases back to zero. After one
	/// second the players are shown, with input still off and trigger zones ignored for a second.
	/// Freshly unlocked selectors are then revealed one at a time, and input is enabled only at the
	/// very end.
	/// </summary>
	IEnumerator InitScene()
	{
		mainCameraNew.currentZoomDistanceOffset = 200.0f;
		mainCameraNew.desiredZoomDistanceOffset = 0.0f;
		mainCameraNew.ReinitPosition ();

		yield return new WaitForSeconds (1.0f);
		for (int i = 0; i < validPlayers; i++) 
		{
			aPlayer[i].EnableCharacter (true);
			aPlayer [i].EnableInput (false);		
			aPlayer[i].IgnoreTriggerZones (1.0f);	
		}

		mainCameraNew.DisableBordersTime (1.0f);

		// unlock levels and worlds
		{
			LevelSelector[] aLevelSelectors = GameObject.FindObjectsOfType<LevelSelector> ();
			if (aLevelSelectors.Length > 0) 
			{
				SortedList sortedList = new SortedList ();
				for (int i = 0; i < aLevelSelectors.Length; i++) 
				{
					bool loadWorld = aLevelSelectors [i].loadWorld;
					// Selector world and level numbers are 1-based; GameManager arrays are
					// 0-based.
					int worldIndex = aLevelSelectors [i].world - 1;
					int levelIndex = aLevelSelectors [i].level - 1;

					if (loadWorld) 
					{
						if (GameManager.instance.GetWorldInformation (worldIndex).unlocked) 
						{
							if (GameManager.instance.GetWorldInformation (worldIndex).unlockedFresh) 
							{
								// Sort keys are 100*world for a world selector and 100*world+level
								// for a level selector. World 2 gives 200 and level 2-3 gives 203,
								// so reveals run in world order, with a world's selector ahead of
								// its levels. SortedList.Add throws if two selectors share a key.
								sortedList.Add (100 * aLevelSelectors [i].world, aLevelSelectors [i]);
								// Clearing unlockedFresh makes each unlock reveal play only once.
								GameManager.instance.aWorldInfo [worldIndex].unlockedFresh = false;
							}
						}
					} 
					else 
					{
						if (GameManager.instance.GetLevelInformation (worldIndex, levelIndex).unlocked) 
						{
							if (GameManager.instance.GetLevelInformation (worldIndex, levelIndex).unlockedFresh) 
							{
								sortedList.Add (100 * aLevelSelectors [i].world + aLevelSelectors [i].level, aLevelSelectors [i]);
								GameManager.instance.aLevelInfo [worldIndex, levelIndex].unlockedFresh = false;
							}
						}
					}				
				}

				if (sortedList.Count > 0) 
				{
					// Each reveal points the camera at the selector, zoomed in by 30, waits a
					// second, unlocks it, and waits another second. Two selectors take 1 + 2*2 + 1
					// = 6 seconds after the first wait.
					yield return new WaitForSeconds (1.0f);

					for (int i = 0; i < sortedList.Count; i++) 
					{
						LevelSelector levelSelector = (LevelSelector)sortedList.GetByIndex (i);
						mainCameraNew.tmpCharacter = levelSelector.gameObject;
						mainCameraNew.useTmpCharacter = true;
						mainCameraNew.desiredZoomDistanceOffset = -30.0f;

						yield return new WaitForSeconds (1.0f);
						levelSelector.UnlockLevel (true);
						yield return new WaitForSeconds (1.0f);
					}

					mainCameraNew.useTmpCharacter = false;
					mainCameraNew.tmpCharacter = null;
					mainCameraNew.desiredZoomDistanceOffset = 0.0f;

					yield return new WaitForSeconds (1.0f);
				}
			}
		}

		// Input returns only after the whole sequence, so players cannot move while the camera is
		// showing selectors.
		for (int i = 0; i < validPlayers; i++) 
		{
			aPlayer[i].EnableInput (true);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	/// <summary>
	/// Once all players are dead or the level is finished, the tick does nothing, so the clock
	/// freezes. GameManager's heart timer is advanced before the clock; PlayerLoseHeart ignores
	/// hits while a player's timeLeftLosingHeart is above zero.
	/// </summary>
	void UpdateTime()
	{
		if (gameManager.AreAllPlayersDead () || currentFinished)
			return;

		gameManager.ReduceTimeLeftLosingHeart ();

		if (currentTimeLeft > 0) 
		{
			currentTimeLeft--;
			// Reaching zero shows the message once and calls TimeUp on the next Invoke dispatch;
			// the clock then stays at zero.
			if (currentTimeLeft == 0) 
			{
				ShowMessage ("TIME UP!", Color.red);
				Invoke ("TimeUp", 0);
			}
		}
	}

	/// <summary>
	/// Returns how many players were spawned and fills aPlayer. With a GameManager, every
	/// Player-tagged object in the scene is destroyed and fresh characters are spawned. Without
	/// one, up to four tagged scene objects are adopted as they are.
	/// </summary>
	int CreatePlayers ()
	{	
		GameObject[] aPlayerGameObjects;
		int i = 0;
		int validPlayers = 0;

		aPlayerGameObjects = GameObject.FindGameObjectsWithTag ("Player");

		if (gameManager != null) 
		{
			for (i = 0; i < aPlayerGameObjects.Length; i++) 
			{
				GameObject.Destroy (aPlayerGameObjects [i]);
			}

			GameObject startNode = null;

			StartPosition[] aStartPositions = GameObject.FindObjectsOfType<StartPosition> ();
			// A negative world, level or continue index on a StartPosition acts as a wildcard.
			// When several positions match, the last one in the FindObjectsOfType order wins.
			for (i = 0; i < aStartPositions.Length; i++) 
			{
				if (aStartPositions [i].worldIndex < 0 || aStartPositions [i].worldIndex == gameManager.CurrentWorldIndex) 
				{
					if (aStartPositions [i].levelIndex < 0 || aStartPositions [i].levelIndex == gameManager.CurrentLevelIndex) 
					{
						if (aStartPositions [i].continueIndex < 0 || aStartPositions [i].continueIndex == gameManager.CurrentContinue) 
						{
							startNode = aStartPositions [i].gameObject;	
						}
					}
				}
			}
			if (startNode == null) 
			{
				Debug.Log ("ERROR: LevelManager::CreatePlayers():  no valid start position available!");
				return 0;
			} 

			for (i = 0; i < gameManager.CurrentPlayers; i++) 
			{
				// look for a valid startposition
				Transform currentStartTransform = startNode.transform.Find ("Player_" + i.ToString ());
				GameObject currentStart = currentStartTransform ? currentStartTransform.gameObject : null;

				if (currentStart) 
				{
					// The character choice selects both the prefab and the material; the
					// material's properties are copied onto the first material of the first
					// SkinnedMeshRenderer found.
					if (gameManager.aPlayerInfo [i].character == GameManager.PLAYERCHARACTER.PC_CHARACTER0) 
					{
						GameObject currentPlayer = GameObject.Instantiate (gameManager.prefabCharacter0, currentStart.transform.position, currentStart.transform.rotation) as GameObject;
						SkinnedMeshRenderer currentRenderer = currentPlayer.GetComponentInChildren<SkinnedMeshRenderer> ();
						currentRenderer.materials [0].CopyPropertiesFromMaterial (gameManager.prefabMaterial0);

						aPlayer [i] = currentPlayer.GetComponent<Player> ();
					} 
					else if (gameManager.aPlayerInfo [i].character == GameManager.PLAYERCHARACTER.PC_CHARACTER1) 
					{
						GameObject currentPlayer = GameObject.Instantiate (gameManager.prefabCharacter1, currentStart.transform.position, currentStart.transform.rotation) as GameObject;
						SkinnedMeshRenderer currentRenderer = currentPlayer.GetComponentInChildren<SkinnedMeshRenderer> ();
						currentRenderer.materials [0].CopyPropertiesFromMaterial (gameManager.prefabMaterial1);

						aPlayer [i] = currentPlayer.GetComponent<Player> ();
					} 
					else if (gameManager.aPlayerInfo [i].character == GameManager.PLAYERCHARACTER.PC_CHARACTER2) 
					{
						GameObject currentPlayer = GameObject.Instantiate (gameManager.prefabCharacter2, currentStart.transform.position, currentStart.transform.rotation) as GameObject;
						SkinnedMeshRenderer currentRenderer = currentPlayer.GetComponentInChildren<SkinnedMeshRenderer> ();
						currentRenderer.materials [0].CopyPropertiesFromMaterial (gameManager.prefabMaterial2);

						aPlayer [i] = currentPlayer.GetComponent<Player> ();
					} 
					else if (gameManager.aPlayerInfo [i].character == GameManager.PLAYERCHARACTER.PC_CHARACTER3) 
					{
						GameObject currentPlayer = null;
						currentPlayer = GameObject.Instantiate (gameManager.prefabCharacter3, currentStart.transform.position, currentStart.transform.rotation) as GameObject;
						SkinnedMeshRenderer currentRenderer = currentPlayer.GetComponentInChildren<SkinnedMeshRenderer> ();
						currentRenderer.materials [0].CopyPropertiesFromMaterial (gameManager.prefabMaterial3);

						aPlayer [i] = currentPlayer.GetComponent<Player> ();
					} 
					else 
					{
						// Any other character value, PC_NONE included, leaves the slot empty and
						// the player is not counted.
						aPlayer [i] = null;
					}
				} 
				else 
				{
					Debug.Log ("ERROR: LevelManager::CreatePlayers():  no valid start position available: " + i);
					aPlayer [i] = null;
				}

				if (aPlayer [i] != null) 
				{
					aPlayer [i].Initialize ();
					aPlayer [i].SetPlayerIndex (i);
					validPlayers++;

					// Spawned hidden; InitScene shows the character a second later.
					aPlayer [i].EnableCharacter (false);

					StartPosition startPosition = startNode.GetComponent<StartPosition>();
					// The StartPosition on the chosen start node can give every player a scripted
					// opening move, built from its forward direction scaled by inputForce and
					// internalSpeed.
					if (startPosition && startPosition.triggerMovement)
					{
						aPlayer [i].TriggerMovement (startPosition.movementTime, startPosition.transform.forward * startPosition.inputForce, startPosition.transform.forward * startPosition.internalSpeed, 
							startPosition.jumpingSpeed, startPosition.buttonRun, startPosition.buttonCrouch);
					}
				}
			}
		}
		else
		{
			aPlayer [0] = null;
			aPlayer [1] = null;
			aPlayer [2] = null;
			aPlayer [3] = null;

			// Mathf.Min keeps the index within the four-slot array; these adopted players get
			// SetPlayerIndex but not Initialize or EnableCharacter.
			for (i = 0; i < Mathf.Min (aPlayerGameObjects.Length, 4); i++) 
			{
				aPlayer [i] = aPlayerGameObjects [i].GetComponent<Player> ();
				aPlayer [i].SetPlayerIndex (i);
				validPlayers++;
			}
		}

		return validPlayers;
	}

	void ReviveDeadPlayers()
	{
	}

	/// <summary>
	/// Objects without a Player component are ignored; otherwise the player index is read from the
	/// component.
	/// </summary>
	public void PlayerGetsScore (GameObject gameObject, int score)
	{
		Player player = gameObject.GetComponent<Player> ();
		if (player) 
			PlayerGetsScore (player.GetPlayerIndex (), score);
	}

	public void PlayerGetsScore (int playerIndex, int score)
	{
		if (gameManager == null)
			return;
		// Every player adds to the single currentScore.
		currentScore += score;
	}

	public void PlayerLoseHeart (GameObject gameObject)
	{
		Player player = gameObject.GetComponent<Player> ();
		if (player)
			PlayerLoseHeart (player.GetPlayerIndex ());
	}

	public void PlayerLoseHeart (int playerIndex)
	{
		if (gameManager == null)
			return;

		// if the player is over its game, it has to end
		if (sceneLeavingTriggered) 
			return;

		if (playerIndex < 0 || playerIndex > 3 || aPlayer [playerIndex] == null)
			return;

		// While a player's grace timer is running, a hit is ignored entirely, including the score
		// penalty below.
		if (gameManager.aPlayerInfo [playerIndex].timeLeftLosingHeart > 0)
			return;

		gameManager.PlayerLoseHeart (playerIndex);
	
		// Hearts are checked after the GameManager decrement. A player at 0 hearts drops to -1 and
		// loses a life; otherwise the grace timer starts and the player's losing-heart effect runs
		// for the same time.
		if (gameManager.aPlayerInfo [playerIndex].hearts < 0) 
		{
			PlayerLoseLife (playerIndex);
		} 
		else 
		{
			gameManager.aPlayerInfo [playerIndex].timeLeftLosingHeart = gameManager.timeLosingHeart;
			aPlayer [playerIndex].StartLosingHeart (gameManager.timeLosingHeart);
		}

		// The penalty is floored at zero: a score of 600 becomes 0, not -400.
		currentScore = Mathf.Max (currentScore - 1000, 0);
		currentHeartsLost++;
	}

	public void PlayerLoseLife (GameObject gameObject)
	{
		Player player = gameObject.GetComponent<Player> ();
		if (player)
			PlayerLoseLife (player.GetPlayerIndex ());
	}

	public void PlayerLoseLife (int playerIndex)
	{
		if (gameManager == null)
			return;

		// if the player is over its game, it has to end
		if (sceneLeavingTriggered) 
			return;

		if (playerIndex < 0 || playerIndex > 3 || aPlayer [playerIndex] == null)
			return;

		// The isDead flag makes a second death of the same player a no-op until PlayerRespawn
		// clears it.
		if (gameManager.aPlayerInfo [playerIndex].isDead) 
			return;

		gameManager.PlayerLoseLife (playerIndex);
		gameManager.PlayerLoseHeart (playerIndex);
		gameManager.aPlayerInfo [playerIndex].isDead = true;
		aPlayer [playerIndex].StartDying();
		// The camera stops following the dying player.
		mainCameraNew.RemoveCharacter (aPlayer[playerIndex].gameObject);

		// The scene is left only once every player is dead. Lives below zero show game over and
		// return to the menu after three seconds. Lives of zero or more restart the level after
		// two seconds.
		if (gameManager.AreAllPlayersDead ()) 
		{
			if (gameManager.Lives < 0) 
			{
				ShowMessage ("GAME OVER!", Color.red);
				Invoke ("ReturnToMenu", 3.0f);
				sceneLeavingTriggered = true;
			} 
			else 
			{
				Invoke ("RestartLevel", 2.0f);
				sceneLeavingTriggered = true;
			}
		} 

		// Losing a life costs 5000 points, floored at zero.
		currentScore = Mathf.Max (currentScore - 5000, 0);
		currentLivesLost++;
	}

	void TimeUp()
	{
		if (gameManager == null)
			return;

		// if the player is over its game, it has to end
		if (sceneLeavingTriggered) 
			return;

		// One GameManager life is taken with index -1 instead of per player, then every player
		// slot up to CurrentPlayers is made to die.
		gameManager.PlayerLoseLife (-1);

		for (int i = 0; i < gameManager.CurrentPlayers; i++) 
		{
			aPlayer [i].StartDying();
			mainCameraNew.RemoveCharacter (aPlayer[i].gameObject);
		}
		if (gameManager.Lives < 0) 
		{
			ShowMessage ("GAME OVER!", Color.red);
			Invoke ("ReturnToMenu", 2.0f);
			sceneLeavingTriggered = true;
		}
		else
		{
			Invoke ("RestartLevel", 2.0f);
			sceneLeavingTriggered = true;
		}
	}

	/// <summary>
	/// The selector is stored for LoadLevelScene, which runs a second later. The shrink option also
	/// slows the game to 0.75 speed; because Invoke counts scaled time, the load comes about 1.33
	/// real seconds later.
	/// </summary>
	void CollisionLevelSelector (SCollisionParameters parameters)
	{
		levelSelector = parameters.other.GetComponent<LevelSelector> ();
		Invoke("LoadLevelScene", 1.0f);

		if (AudioManager.instance)
		{
			AudioManager.instance.PlaySound ("Jippie2D", false, false, null, false, 100.0f);
		}

		if (levelSelector.shrinkAndMovePlayers) 
		{
			StartCoroutine ("ShrinkAndMoveAllPlayers", 1.0f);
			Time.timeScale = 0.75f;
		}
	}

	private LevelSelector levelSelector;
	/// <summary>
	/// Only level selectors load a scene here; a selector with loadWorld set does nothing.
	/// </summary>
	void LoadLevelScene()
	{
		if (gameManager != null) 
		{
			if (!levelSelector.loadWorld) 
			{
				gameManager.LoadLevelScene (levelSelector.world, levelSelector.level);
			} 
		}
	}

	/// <summary>
	/// Over time seconds, each player's scale shrinks linearly from 1.0 to 0.3 of its starting size
	/// while the player is pulled to the selector. Dividing by the last factor undoes the previous
	/// frame's scaling, so the base scale is kept. With time 1 and 0.5 elapsed, the factor is
	/// 0.7*0.5+0.3 = 0.65.
	/// </summary>
	private IEnumerator ShrinkAndMoveAllPlayers(float time)
	{
		float timeElapsed = 0;

		float lastScaleFactor = 1.0f;
		for (int i = 0; i < validPlayers; i++) 
		{
			aPlayer [i].StartFreezing ();
		}

		Vector3 newPosition = levelSelector.transform.position;
		while(timeElapsed <= time)
		{
			float currentScaleFactor = 0.7f * (time - timeElapsed) / time + 0.3f;
			for (int i = 0; i < validPlayers; i++) 
			{
				aPlayer [i].transform.localScale = (aPlayer [i].transform.localScale / lastScaleFactor) * currentScaleFactor;

				// Speed is distance divided by the fourth power of the remaining time. With 0.5 s
				// left the divisor is 0.0625, giving 16 times the distance per second; near the
				// end the speed grows large enough to snap the player onto the selector.
				float relativeVelocity = (newPosition - aPlayer [i].transform.position).magnitude / Mathf.Pow (time - timeElapsed + 0.001f, 4.0f);
				aPlayer [i].transform.position = Vector3.MoveTowards (aPlayer [i].transform.position, newPosition, Time.deltaTime * relativeVelocity);
			}
			lastScaleFactor = currentScaleFactor;
			if (timeElapsed >= time)
				break;

			timeElapsed += Time.deltaTime;
			// Clamping makes the last pass use the final factor 0.3, and the check above then ends
			// the loop.
			timeElapsed = Mathf.Min (timeElapsed, time);
			yield return null;
		}
	}

	void CollisionCoin (SCollisionParameters parameters)
	{
		if (currentFinished)
			return;

		Coin coin = parameters.other.GetComponent<Coin>();

		GameObject stellarDust = Instantiate(prefabStellarDust, coin.transform.position, coin.transform.rotation) as GameObject;
		Destroy (stellarDust, stellarDust.GetComponent<ParticleSystem>().main.duration);
		// The collider and renderer are switched off at once so the coin cannot be collected
		// twice. The object lives on until its pickup sound clip has finished.
		coin.gameObject.GetComponent<SphereCollider>().enabled = false;
		if (AudioManager.instance)
		{
			AudioManager.instance.PlaySound (coin.GetComponent<AudioSource>());
		}
		else
		{
			coin.GetComponent<AudioSource>().Play();
		}
		coin.GetComponent<Renderer>().enabled = false;
		Destroy (coin.gameObject, coin.GetComponent<AudioSource>().clip.length);
		currentCoins++;
		currentScore += 100;

		// The all-coins effect plays when the count first equals the total.
		if (currentCoins == coinsTotal && AudioManager.instance)
		{
			AudioManager.instance.PlaySoundEffect(AudioManager.SOUNDEFFECT.ALL_COINS_COLLECTED, coin.transform);
		}
	}
		
	void CollisionCrystal (SCollisionParameters parameters)
	{
		if (currentFinished)
			return;

		Crystal currentCrystal = parameters.other.GetComponent<Crystal>();

		GameObject stellarDust = Instantiate(prefabStellarDust, currentCrystal.transform.position, currentCrystal.transform.rotation) as GameObject;
		Destroy (stellarDust, stellarDust.GetComponent<ParticleSystem>().main.duration);
		currentCrystal.gameObject.GetComponent<SphereCollider>().enabled = false;
		if (AudioManager.instance)
		{
			AudioManager.instance.PlaySound (currentCrystal.GetComponent<AudioSource>());
		}
		else
		{
			currentCrystal.GetComponent<AudioSource>().Play();
		}
		currentCrystal.GetComponent<Renderer>().enabled = false;
		Destroy (currentCrystal.gameObject, currentCrystal.GetComponent<AudioSource>().clip.length);	

		// Crystals with an index outside the range still give the 10000 points but mark nothing.
		if (currentCrystal.index > -1 && currentCrystal.index < numberOfCrystals) 
		{
			aCurrentCrystals [currentCrystal.index] = true;
		}
		currentScore += 10000;
	}

	void CollisionItemHeart (SCollisionParameters parameters)
	{
		if (currentFinished)
			return;

		GameObject item = parameters.other.gameObject;

		GameObject stellarDust = Instantiate(prefabStellarDust, item.transform.position, item.transform.rotation) as GameObject;
		Destroy (stellarDust, stellarDust.GetComponent<ParticleSystem>().main.duration);
		item.GetComponent<SphereCollider>().enabled = false;
		if (AudioManager.instance)
		{
			AudioManager.instance.PlaySound (item.GetComponent<AudioSource>());
		}
		else
		{
			item.GetComponent<AudioSource>().Play();
		}
		// The pickup is consumed even when the player index is invalid; the heart and the score
		// bonus are only granted after the checks below.
		Destroy (item, item.GetComponent<AudioSource>().clip.length);
		item.GetComponent<Renderer>().enabled = false;

		if (gameManager == null)
			return;

		if (parameters.index < 0 || parameters.index > 3 || aPlayer [parameters.index] == null)
			return;

		if (gameManager != null)
			gameManager.PlayerGainHeart (parameters.index);

		currentScore += 1000;
	}

	void CollisionItemLife (SCollisionParameters parameters)
	{
		if (currentFinished)
			return;

		GameObject item = parameters.other.gameObject;

		GameObject stellarDust = Instantiate(prefabStellarDust, item.transform.position, item.transform.rotation) as GameObject;
		Destroy (stellarDust, stellarDust.GetComponent<ParticleSystem>().main.duration);
		item.GetComponent<SphereCollider>().enabled = false;
		if (AudioManager.instance)
		{
			AudioManager.instance.PlaySound (item.GetComponent<AudioSource>());
		}
		else
		{
			item.GetComponent<AudioSource>().Play();
		}
		Destroy (item, item.GetComponent<AudioSource>().clip.length);
		item.GetComponent<Renderer>().enabled = false;

		if (gameManager == null)
			return;

		if (parameters.index < 0 || parameters.index > 3 || aPlayer [parameters.index] == null)
			return;

		if (gameManager != null)
			gameManager.PlayerGainLife (parameters.index);
		
		currentScore += 2000;
	}

	void CollisionItemClock (SCollisionParameters parameters)
	{
		if (currentFinished)
			return;

		GameObject item = parameters.other.gameObject;

		GameObject stellarDust = Instantiate(prefabStellarDust, item.transform.position, item.transform.rotation) as GameObject;
		Destroy (stellarDust, stellarDust.GetComponent<ParticleSystem>().main.duration);
		item.GetComponent<SphereCollider>().enabled = false;
		if (AudioManager.instance)
		{
			AudioManager.instance.PlaySound (item.GetComponent<AudioSource>());
		}
		else
		{
			item.GetComponent<AudioSource>().Play();
		}
		Destroy (item, item.GetComponent<AudioSource>().clip.length);
		item.GetComponent<Renderer>().enabled = false;

		// A clock adds 20 seconds only in timed levels; the 1000 points are given either way.
		if (timeLimit > 0) 
		{
			currentTimeLeft += 20;
		}
		currentScore += 1000;
	}

	void CollisionFinish (SCollisionParameters parameters)
	{
		if (currentFinished)
			return;

		if (gameManager == null)
			return;

		if (parameters.index < 0 || parameters.index > 3 || aPlayer [parameters.index] == null)
			return;

		ShowMessage ("RUDI RULEZ!", Color.green);
		aPlayer [parameters.index].StartCheering ();
		Invoke ("ReturnToWorld", 5.0f);
		if (mainCameraNew) 
		{
			mainCameraNew.SetZoom (false, 40.0f, 6.0f);
		}
		// The 5000 bonus is added before the result is reported, so it counts toward the recorded
		// score.
		currentScore += 5000;

		//END
		currentFinished = true;

		// Time used is the limit minus the time left, for example 200 - 145 = 55 seconds.
		gameManager.CurrentLevelCompleted (timeLimit - currentTimeLeft, currentScore, currentCoins, aCurrentCrystals, currentHeartsLost, currentLivesLost);

		StartCoroutine ("CoroutineDestroyAllEnemies");
		StartCoroutine ("CoroutineDestroyAllCoins");

		for (int i = 0; i < gameManager.CurrentPlayers; i++) 
		{
			mainCameraNew.RemoveCharacter (aPlayer[i].gameObject);
		}
	}

	IEnumerator CoroutineDestroyAllEnemies()
	{
		EnemyController[] aEnemies = FindObjectsOfType<EnemyController>();
		// The work is spread over about ten frames. With 35 enemies there are 3 destroys per
		// frame, and the loop yields at i = 0, 3, 6 … 33.
		int destroysPerFrame = Mathf.Max(aEnemies.Length / 10, 1);

		for (int i = 0; i < aEnemies.Length; ++i)
		{
			// Enemies with a Destroyable are removed through DestroyBlock; all others are
			// destroyed directly.
			Destroyable destroyable = aEnemies[i].GetComponent<Destroyable>();
			if (destroyable)
			{
				destroyable.DestroyBlock(false, true);
			}
			else
			{
				Destroy(aEnemies[i].gameObject);
			}

			if (i % destroysPerFrame == 0)
			{
				yield return null;
			}
		}		
	}

	IEnumerator CoroutineDestroyAllCoins()
	{
		Coin[] aCoins = FindObjectsOfType<Coin>();
		int destroysPerFrame = Mathf.Max(aCoins.Length / 10, 1);

		for (int i = 0; i < aCoins.Length; ++i)
		{
			try
			{
				// Destroy takes effect after the current frame, so the coin's transform can still
				// be read below to place the dust. Any exception for one coin is swallowed so the
				// loop moves on.
				Destroy (aCoins[i].gameObject);

				GameObject stellarDust = Instantiate(prefabStellarDust, aCoins[i].transform.position, aCoins[i].transform.rotation) as GameObject;
				Destroy (stellarDust, stellarDust.GetComponent<ParticleSystem>().main.duration);		
			}
			catch
			{				
			}

			if (i % destroysPerFrame == 0)
			{
				yield return null;
			}
		}		
	}

	void CollisionContinue (SCollisionParameters parameters)
	{
		if (currentFinished)
			return;

		if (gameManager == null)
			return;

		if (parameters.index < 0 || parameters.index > 3 || aPlayer [parameters.index] == null)
			return;

		Continue currentContinue = parameters.other.GetComponent<Continue>();
		if (currentContinue == null)
			return;

		// The stored continue only moves forward; touching an older checkpoint does not move the
		// respawn point back.
		if (currentContinue.continueNumber > gameManager.CurrentContinue) 
		{
			gameManager.SetContinue (currentContinue.continueNumber);
		}

		for (int i = 0; i < numberOfCrystals; i++) 
		{
			// Current crystals are saved as the level's best, so a restart from this checkpoint
			// starts with them marked in Start.
			gameManager.CurrentLevelCrystalsBest [i] = aCurrentCrystals [i];
		}

		// The 2000 points are added on every call, whether or not the continue changed.
		currentScore += 2000;
	}

	void CollisionHurtZone (SCollisionParameters parameters)
	{
		if (currentFinished)
			return;

		// see if we have to force a jump afterwards
		HurtZone hurtZone = parameters.other.GetComponent<HurtZone>();
		// A forced jump of speed 40 is applied before the heart loss, even when the hit is then
		// ignored by the grace timer.
		if (hurtZone && hurtZone.forceJump) 
		{
			aPlayer [parameters.index].TriggerMovement (0.0f, Vector3.zero, Vector3.zero, 40.0f, UniversalController3D.TRIGGER_BUTTON.UNDEFINED, UniversalController3D.TRIGGER_BUTTON.UNDEFINED);
		}

		PlayerLoseHeart (parameters.index);
	}

	void CollisionDeadZone (SCollisionParameters parameters)
	{
		if (currentFinished)
			return;

		PlayerLoseLife (parameters.index);
	}

	void CollisionJumpZone (SCollisionParameters parameters)
	{
		if (currentFinished)
			return;

		if (parameters.index < 0 || parameters.index > 3 || aPlayer [parameters.index] == null)
			return;

		GameObject puff = Instantiate (prefabPuff, parameters.other.transform.position, parameters.other.transform.rotation) as GameObject;
		Destroy (puff, puff.GetComponent<ParticleSystem>().main.duration);
		// The zone's parent object is destroyed, so each jump zone works once; the puff appears at
		// the zone's own position.
		Destroy (parameters.other.transform.parent.gameObject);

		aPlayer [parameters.index].StartJumpingForced ();

		currentScore += 500;
	}

	void CollisionTeleportZone (SCollisionParameters parameters)
	{
		if (currentFinished)
			return;

		if (parameters.index < 0 || parameters.index > 3 || aPlayer [parameters.index] == null)
			return;

		TeleportZoneProperties teleportProperties = parameters.other.GetComponent<TeleportZoneProperties> ();
		// A second teleport zone touched before the delay ends overwrites the exit door that
		// Teleport will use.
		teleporter = teleportProperties.exitDoor.transform;

		Invoke ("Teleport", teleportProperties.delay);
		mainCameraNew.DisableBordersTime (teleportProperties.disableCameraBordersTime);
	}

	void Teleport()
	{
		for (int i = 0; i < validPlayers; i++) 
		{						
			// The exit door needs a Respawn child holding children named 1, 2 and so on, one per
			// player, 1-based. A missing slot stops the loop, and players already handled keep
			// teleporting.
			Transform respawn = this.teleporter.Find("Respawn").Find((i+1).ToString());
			if (respawn == null) 
			{
				Debug.Log ("ERROR: LevelManager: CollisionTeleportZone(): teleport destination not found for player: " + (i+1));
				return;
			}

			Debug.Log ("Teleport: " + aPlayer [i] + " -> " + respawn);
			aPlayer [i].StartTeleportationAndMoveInstructions (respawn, validPlayers);
		}	
	}

	public void PlayerRespawn (Vector3 position)
	{
		if (gameManager == null)
			return;
		// Respawning only happens with more than one player. Each call revives the first dead
		// player by index, puts it back on the camera, and gives it a heart.
		if (gameManager.CurrentPlayers > 1) 
		{
			// look for a player that want's to respawn
			for (int i = 0; i < gameManager.CurrentPlayers; i++) 
			{
				if (gameManager.aPlayerInfo [i].isDead) 
				{
					gameManager.aPlayerInfo [i].isDead = false;
					aPlayer [i].StartRespawn (position);
					mainCameraNew.AddCharacter (aPlayer[i].gameObject);
					gameManager.PlayerGainHeart (aPlayer [i].GetPlayerIndex ());
					return;
				}
			}
		} 
	}

	void UpdateGUICoins()
	{
	}

	void UpdateGUILives()
	{
	}

	void UpdateGUIHearts()
	{
	}

	void UpdateGUITime()
	{
	}

	/// <summary>
	/// Shows the message in yellow and hides it after time seconds; the hide step is skipped if the
	/// coroutine is stopped first.
	/// </summary>
	IEnumerator ShowTimedMessage(string message, int time)
	{
		if (messageText != null) 
		{			
			messageText.color = Color.yellow;
			messageText.enabled = true;
			messageText.text = message;
			yield return new WaitForSeconds (time);
			messageText.enabled = false;
		}
	}

	public void ShowMessage(string message, Color color)
	{
		// A pending timed message is stopped first so its hide step cannot clear this text. This
		// message stays visible until something else hides it.
		StopCoroutine ("ShowTimedMessage");
		if (messageText != null)
		{
			messageText.color = color;
			messageText.enabled = true;
			messageText.text = message;
		}
	}

	void RestartLevel()
	{
		GameManager.instance.RestartLevelOrWorld ();
		// The flag is set after the GameManager call, so the guarded handlers stay blocked while
		// the scene changes.
		sceneLeavingTriggered = true;
	}

	void ReturnToMenu()
	{
		GameManager.instance.OpenMenuMain(true);
		sceneLeavingTriggered = true;
	}

	void ReturnToWorld()
	{
		GameManager.instance.ReturnToWorld();

		sceneLeavingTriggered = true;
	}

	void StopGame()
	{
		CancelInvoke ("UpdateTime");
	}

	void OnGUI()
	{
		if (!guiSkinHUD)
			return;

		if (gameManager == null)
			return;
		// The HUD is drawn only while GameManager is in level or world status.
		if (gameManager.GameStatus != GameManager.GAMESTATUS.GAME_LEVEL && gameManager.GameStatus != GameManager.GAMESTATUS.GAME_WORLD)
			return;

		if (CodeProfiler.isAwake) 
		{
			CodeProfiler.Begin ("LevelManager::OnGui()");
		}

		// Lives are clamped at zero, so the -1 that means game over is shown as 0.
		int lives = Mathf.Max (gameManager.Lives, 0);
		int score = 0;
		int coins = 0;
		int crystals = 0;
		// Timed levels show this run's tallies; world maps show GameManager's running totals and
		// the crystal count.
		if (timeLimit > 0) 
		{
			score = currentScore;
			coins = currentCoins;
		} 
		else 
		{
			score = gameManager.TotalScore;
			coins = gameManager.TotalCoins;
			crystals = gameManager.TotalCrystals;
		}

		GUILayout.BeginArea (new Rect (0, 0, Screen.width, Screen.height));
		GUILayout.Space (25);
		GUILayout.BeginHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.Space (25);
		GUILayout.Label ("", guiSkinHUD.GetStyle ("Head"));
		GUILayout.Label ("x", guiSkinHUD.GetStyle ("Label"));
		GUILayout.Label (lives.ToString (), guiSkinHUD.GetStyle ("Label"));
		GUILayout.EndHorizontal ();
		GUILayout.FlexibleSpace ();

		GUILayout.BeginHorizontal ();
		// The score is padded to seven characters and the time to three, so the labels keep a
		// steady width as the numbers change.
		GUILayout.Label (score.ToString ().PadLeft (7), guiSkinHUD.GetStyle ("Label"));
		GUILayout.Space (50);

		if (timeLimit > 0) 
		{
			GUILayout.Label ("", guiSkinHUD.GetStyle ("Clock"));
			GUILayout.Space (25);
			GUILayout.Label (currentTimeLeft.ToString ().PadLeft (3), guiSkinHUD.GetStyle ("Label"));
			GUILayout.Space (25);
		} 
		GUILayout.EndHorizontal ();
		GUILayout.EndHorizontal ();
		GUILayout.Space (25);
		if (gameManager.aPlayerInfo [0].character != GameManager.PLAYERCHARACTER.PC_NONE) 
		{
			GUILayout.BeginHorizontal ();
			GUILayout.Space (25);
			if (gameManager.CurrentPlayers > 1 && gameManager.commonHearts == false) 
			{
				GUILayout.Label ("P1:", guiSkinHUD.GetStyle ("Label"));
				GUILayout.Space (25);
			}

			// One heart icon is drawn per maximum heart, fully opaque for i below the current
			// hearts and faded otherwise. With a maximum of 3 and 1 heart left, one icon is bright
			// and two are faded.
			for (int i = 0; i < gameManager.GetPlayerMaxHearts (); i++) 
			{
				if (gameManager.aPlayerInfo [0].hearts > i) 
				{
					GUI.color = new Color (1.0f, 1.0f, 1.0f, 1.0f);
				} 
				else 
				{
					GUI.color = new Color (1.0f, 1.0f, 1.0f, 0.25f);
				}
				GUILayout.Label ("", guiSkinHUD.GetStyle ("Heart"));
				GUILayout.Space (25);
			}
			GUILayout.FlexibleSpace ();
			GUILayout.EndHorizontal ();
		}
		// GUI.color stays in effect for later controls, so it is reset after each row of faded
		// icons.
		GUI.color = new Color (1.0f, 1.0f, 1.0f, 1.0f);

		// A second heart row appears only when hearts are kept per player and the second slot has
		// a character.
		if (gameManager.commonHearts == false && gameManager.aPlayerInfo [1].character != GameManager.PLAYERCHARACTER.PC_NONE) 
		{
			GUILayout.BeginHorizontal ();
			GUILayout.Space (25);
			if (gameManager.CurrentPlayers > 1 && gameManager.commonHearts == false) 
			{
				GUILayout.Label ("P2:", guiSkinHUD.GetStyle ("Label"));
				GUILayout.Space (25);
			}

			for (int i = 0; i < gameManager.GetPlayerMaxHearts (); i++) 
			{
				if (gameManager.aPlayerInfo [1].hearts > i) 
				{
					GUI.color = new Color (1.0f, 1.0f, 1.0f, 1.0f);
				} 
				else 
				{
					GUI.color = new Color (1.0f, 1.0f, 1.0f, 0.25f);
				}
				GUILayout.Label ("", guiSkinHUD.GetStyle ("Heart"));
				GUILayout.Space (25);
			}
			GUILayout.FlexibleSpace ();
			GUILayout.EndHorizontal ();
		}

		GUI.color = new Color (1.0f, 1.0f, 1.0f, 1.0f);
		GUILayout.FlexibleSpace ();

		GUILayout.BeginHorizontal ();
		GUILayout.Space (25);
		GUILayout.Label ("", guiSkinHUD.GetStyle ("Coin"));
		GUILayout.Space (25);
		if (timeLimit > 0) 
		{
			// Timed levels show, for example, 12/40 Best: 30, using GameManager's best coin count
			// for the level.
			GUILayout.Label (coins.ToString () + "/" + coinsTotal.ToString () + " Best: " + gameManager.CurrentLevelCoinsBest.ToString (), guiSkinHUD.GetStyle ("Label"));
		} 
		else 
		{
			GUILayout.Label (coins.ToString (), guiSkinHUD.GetStyle ("Label"));
		}
		GUILayout.FlexibleSpace ();

		if (timeLimit <= 0) 
		{
			string worldName = "W-" + gameManager.CurrentWorldIndex + " " + gameManager.GetCurrentWorldName ();
			GUILayout.Label (worldName, guiSkinHUD.GetStyle ("TextWorldTitle"));
			GUILayout.Space (25);
		}

		GUILayout.FlexibleSpace ();
		if (timeLimit > 0) 
		{
			for (int i = 0; i < numberOfCrystals; i++) 
			{
				if (aCurrentCrystals [i]) 
				{
					// Found crystals use their full color; missing ones use the same color at
					// alpha 0.25.
					GUI.color = aCrystalColors [i];
				} 
				else 
				{
					GUI.color = new Color (aCrystalColors [i].r, aCrystalColors [i].g, aCrystalColors [i].b, 0.25f);
				}
				GUILayout.Label ("", guiSkinHUD.GetStyle ("Crystal"));
				if (i < numberOfCrystals - 1) 
				{
					GUILayout.Space (25);
				}
			}
			GUI.color = new Color (1.0f, 1.0f, 1.0f, 1.0f);
		} 
		else 
		{
			GUILayout.Label ("", guiSkinHUD.GetStyle ("Crystal"));
			GUILayout.Space (25);
			GUILayout.Label (crystals.ToString (), guiSkinHUD.GetStyle ("Label"));
		}
		GUILayout.Space (25);
		GUILayout.EndHorizontal ();
		GUILayout.Space (25);
		GUILayout.EndArea ();

		if (CodeProfiler.isAwake) 
		{
			CodeProfiler.End ("LevelManager::OnGui()");
		}
	}

	public void EventTriggered(LEVELEVENT eLevelEvent, Collider collider)
	{
		switch(eLevelEvent)
		{
		}
	}

	/// <summary>
	/// Passed to every Collision handler: other is the collider that was touched, and index is the
	/// player index, which most handlers check against 0 to 3 and a non-null slot.
	/// </summary>
	public struct SCollisionParameters
	{
		public Collider other;
		public int index;
	}
}

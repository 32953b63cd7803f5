/*
 * Plays the whole game through Game and Host to check the world scene, level play and the HUD.
 * Tests either boot the menu and tap through it or start in the world, load world 1 level 1 with
 * GameManager.LoadLevelScene, and then steer the player with held keys or drop trigger objects
 * onto its position. Until and Walk pace the tests by stepping frames until a condition holds.
 * Results are read from LevelManager, GameManager, the AudioManager's child sources, the
 * selector's canvases and Host.Labels, while Trigger builds extra items and zones at runtime
 * beside the level's own objects.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LevelTests
{
	#region helpers
	static GameObject Player() { return GameObject.FindWithTag("Player"); }
	static UniversalController3D Controller() { return Player().GetComponent<UniversalController3D>(); }
	static string Scene() { return SceneManager.GetActiveScene().name; }
	static AudioSource Sound(string name) { return AudioManager.instance.transform.Find(name).GetComponent<AudioSource>(); }

	/// <summary>
	/// Checks done before each frame and stops as soon as it holds, then asserts it, so a condition
	/// not reached within max frames fails the test.
	/// </summary>
	static void Until(Func<bool> done, int max = 900)
	{
		for (int i = 0; i < max && !done(); i++) Host.Frame();
		Assert.True(done());
	}

	static void Walk(string key, Func<bool> done, int max = 300)
	{
		Host.Press(key);
		Until(done, max);
		Host.Release(key);
	}

	/// <summary>
	/// Player() converts to false once the player object is gone, so this also reads false across
	/// scene changes.
	/// </summary>
	static bool Playing() { return Player() && Controller().enabled && Controller().inputEnabled; }

	/// <summary>The game's level 1 entered from the world, input on, past the second the characters ignore triggers.</summary>
	static LevelManager EnterLevel(bool pastIgnoreTime = true)
	{
		Game.StartWorld();
		return LoadLevel(pastIgnoreTime);
	}

	static LevelManager LoadLevel(bool pastIgnoreTime = true)
	{
		// LoadLevelScene takes 1-based numbers: (1, 1) is the level whose results are read back as
		// GetLevelInformation(0, 0).
		GameManager.instance.LoadLevelScene(1, 1);
		Until(() => LevelManager.instance.timeLimit > 0 && Playing());
		if (pastIgnoreTime) Host.Frames(61);
		return LevelManager.instance;
	}

	/// <summary>A trigger with what LevelManager reads of items and zones, built into the running scene.</summary>
	static GameObject Trigger(string tag, Vector3 position, Transform parent = null, params Type[] components)
	{
		GameObject go = null;
		Host.Build(() =>
		{
			// The object is named after its tag and gets the extra component types at
			// construction, before the collider and renderer are added.
			go = new GameObject(tag, components);
			go.tag = tag;
			go.transform.SetParent(parent);
			go.transform.position = position;
			go.AddComponent<SphereCollider>().isTrigger = true;
			// Tests read Renderer.enabled to see that a pickup hid the object, and the
			// AudioSource, with a half-second mono clip of 22050 samples at 44100 Hz, to see that
			// its sound started.
			go.AddComponent<MeshRenderer>();
			go.AddComponent<AudioSource>().clip = AudioClip.Create(tag, 22050, 1, 44100, false);
		});
		return go;
	}
	#endregion

	#region world scene
	[Fact]
	public void WorldStartsThePlayerShowsTheFreshUnlockAndTheTouchedSelectorLoadsTheLevel()
	{
		Game.Boot();
		Game.Tap("space");
		Game.Tap("space");
		Game.Tap("space", 0);
		Until(() => Scene() == Scenes.World);
		Host.Frame();

		GameObject player = Assert.Single(GameObject.FindGameObjectsWithTag("Player"));
		Assert.Equal(0, player.GetComponent<Player>().GetPlayerIndex());
		Assert.True(player.transform.position == new Vector3(0, 3, 0));
		LevelSelector selector = UnityEngine.Object.FindObjectOfType<LevelSelector>();
		// The selector shows the level number, its name and its coin counts padded to three
		// characters; the three crystal images are pale and translucent for crystals not yet
		// found.
		Assert.Equal(new[] { "Level 1", "First Steps", "  0", "  0" }, selector.GetComponentsInChildren<Text>(true).Select(t => t.text));
		Assert.Equal(new[] { new Color(1, 0.66f, 0.66f, 0.33f), new Color(0.66f, 1, 0.66f, 0.33f), new Color(0.66f, 0.66f, 1, 0.33f) },
			selector.GetComponentsInChildren<Image>(true).Select(i => i.color));

		UniversalCameraController camera = UnityEngine.Object.FindObjectOfType<UniversalCameraController>();
		// A freshly unlocked level takes the camera to its selector first: the locked canvas and a
		// disabled collider show until the unlock plays out, then the unlocked canvas, an enabled
		// collider and no Destroyable block remain, unlockedFresh is cleared and the player still
		// has no input.
		Until(() => camera.useTmpCharacter);
		Assert.Same(selector.gameObject, camera.tmpCharacter);
		Assert.True(selector.canvasLocked.gameObject.activeSelf);
		Assert.False(selector.GetComponent<BoxCollider>().enabled);
		Until(() => !selector.canvasLocked.gameObject.activeSelf);
		Host.Frame();
		Assert.True(selector.canvasUnlocked.gameObject.activeSelf);
		Assert.True(selector.GetComponent<BoxCollider>().enabled);
		Assert.Null(selector.GetComponentInChildren<Destroyable>());
		Assert.False(GameManager.instance.GetLevelInformation(0, 0).unlockedFresh);
		Assert.False(Controller().inputEnabled);

		Until(() => Controller().inputEnabled && !camera.useTmpCharacter);
		Host.Frames(60);
		// Once input returns the camera goes back to the player and settles at offset.normalized *
		// distance from it.
		Assert.True((camera.transform.position - (player.transform.position + camera.offset.normalized * camera.distance)).magnitude < 0.1f);

		// Touching the selector plays Jippie2D, and level 1 then loads with CurrentLevelIndex 1.
		Walk("up", () => Sound("Jippie2D").isPlaying);
		Until(() => Scene() == Scenes.Level && GameManager.instance.GameStatus == GameManager.GAMESTATUS.GAME_LEVEL, 200);
		Assert.Equal(1, GameManager.instance.CurrentLevelIndex);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TwoPlayersStartAtTheirPointsWithTheirOwnInputAndTheCameraBetweenThem()
	{
		Game.Boot();
		Game.Tap("space");
		Game.Tap("space");
		Game.Tap("down");
		Game.Tap("space", 0);
		Until(() => Scene() == Scenes.World && Playing());

		GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
		Assert.Equal(2, players.Length);
		Assert.Equal(new[] { 0, 1 }, players.Select(p => p.GetComponent<Player>().GetPlayerIndex()));
		Assert.Equal(new[] { 0, 1 }, players.Select(p => p.GetComponent<UniversalController3D>().inputIndex));
		// Player 1 starts 2 units to the right of player 0, and the camera aims at their midpoint.
		Assert.Equal(new[] { 0, 2 }, players.Select(p => (int)Math.Round(p.transform.position.x)));
		UniversalCameraController camera = UnityEngine.Object.FindObjectOfType<UniversalCameraController>();
		Vector3 centre = (players[0].transform.position + players[1].transform.position) / 2;
		Assert.True((camera.transform.position - (centre + camera.offset.normalized * camera.distance)).magnitude < 0.1f);

		// Only player 0 reacts to the left key; player 1 holds x 2.
		Host.Press("left");
		Host.Frames(30);
		Host.Release("left");
		Assert.True(players[0].transform.position.x < -1);
		Assert.Equal(2, players[1].transform.position.x, 3);

		GameManager.instance.commonHearts = false;
		Host.Frame();
		Assert.Equal(new[] { "P1:", "P2:" }, Host.Labels.Where(l => l.StartsWith("P")));
	}

	[Fact]
	public void SelectorOfALevelNeedingMoreCoinsStaysLockedAndCannotBeEntered()
	{
		Game.Boot(() =>
		{
			// The added level needs 5 coins while the world starts with none, so its selector has
			// to stay locked.
			LevelInfo far = Scenes.Node("Level_2", GameObject.Find("World_1").transform).AddComponent<LevelInfo>();
			far.name = "Far Away";
			far.scene = Scenes.Level;
			far.coinsRequired = 5;
			Transform statsRows = GameObject.Find("Panel_Menu").transform;
			UnityEngine.Object.Instantiate(statsRows.GetChild(0).gameObject).transform.SetParent(statsRows, false);
		});
		Game.Tap("space");
		Game.Tap("space");
		Game.Tap("space", 0);
		Until(() => Scene() == Scenes.World);

		LevelSelector selector = null;
		Host.Build(() =>
		{
			// The selector is built by hand at (0, 1, -6), on the player's path when walking down
			// from the start, with the children LevelSelector reads: a Destroyable block, a locked
			// canvas and an unlocked canvas holding the coins-required text.
			GameObject s = Scenes.Node("LevelSelector_2", null, typeof(BoxCollider));
			s.tag = "LevelSelector";
			s.transform.position = new Vector3(0, 1, -6);
			s.GetComponent<BoxCollider>().isTrigger = true;
			Scenes.Node("Block", s.transform, typeof(MeshRenderer), typeof(Destroyable));
			Scenes.Node("Canvas_Locked", s.transform, typeof(Canvas));
			Scenes.Node("Text_CoinsRequired", Scenes.Node("Canvas_Unlocked", s.transform, typeof(Canvas)).transform, typeof(Text));
			selector = s.AddComponent<LevelSelector>();
			selector.level = 2;
		});
		Until(() => Playing());

		Assert.Equal("  5", selector.GetComponentsInChildren<Text>(true)[0].text);
		Assert.True(selector.canvasLocked.gameObject.activeSelf);
		Assert.False(selector.canvasUnlocked.gameObject.activeSelf);
		// A locked selector keeps its collider off and its block, so walking through it neither
		// plays Jippie2D nor leaves the world.
		Assert.False(selector.GetComponent<BoxCollider>().enabled);
		Assert.True(selector.GetComponentInChildren<Destroyable>());
		Walk("down", () => Player().transform.position.z < -8);
		Host.Frames(120);
		Assert.False(Sound("Jippie2D").isPlaying);
		Assert.Equal(Scenes.World, Scene());
	}
	#endregion

	#region level play
	[Fact]
	public void CoinAndFinishScoreKeepTheResultAndReturnToTheWorld()
	{
		LevelManager lm = EnterLevel();
		GameManager gm = GameManager.instance;
		GameObject coin = GameObject.FindWithTag("Coin");

		// The level's only coin is worth 100 points, and its collection sound is moved to the
		// coin's position.
		Walk("up", () => lm.currentCoins == 1);
		Assert.Equal(100, lm.currentScore);
		Assert.False(coin.GetComponent<Renderer>().enabled);
		Assert.True(Sound("ALL_COINS_COLLECTED").isPlaying);
		Assert.True(Sound("ALL_COINS_COLLECTED").transform.position == coin.transform.position);

		Walk("up", () => lm.currentFinished);
		Assert.True(lm.messageText.enabled);
		Assert.Equal("RUDI RULEZ!", lm.messageText.text);
		// Finishing adds 5000 to the coin's 100, and the level record keeps that score, the coin
		// and the time used, timeLimit minus the time left.
		Assert.Equal(5100, lm.currentScore);
		GameManager.SLevelInformation info = gm.GetLevelInformation(0, 0);
		Assert.True(info.finished);
		Assert.Equal(5100, info.score);
		Assert.Equal(1, info.coins);
		Assert.Equal(lm.timeLimit - lm.currentTimeLeft, info.time);

		// The level scene stays for 295 more frames and the world loads within the next 60.
		Host.Frames(295);
		Assert.Equal(Scenes.Level, Scene());
		Until(() => Scene() == Scenes.World && Player(), 60);
		Assert.Equal(5100, gm.TotalScore);
		Assert.Equal(1, gm.TotalCoins);
		// Back in the world the player appears at (0, 3, 3) rather than at the fresh-start point
		// (0, 3, 0).
		Assert.True(Player().transform.position == new Vector3(0, 3, 3));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void FoundCrystalIsKeptColouredOnTheSelectorAndShownFoundNextTime()
	{
		LevelManager lm = EnterLevel();
		// Moving the crystal onto the player collects it at once: index 1 scores 10000 and sets
		// only the middle flag.
		Crystal crystal = UnityEngine.Object.FindObjectsOfType<Crystal>().First(c => c.index == 1);
		crystal.transform.position = Player().transform.position;
		Host.Frame();
		Assert.Equal(10000, lm.currentScore);
		Assert.Equal(new[] { false, true, false }, lm.aCurrentCrystals);
		Assert.True(crystal.GetComponent<AudioSource>().isPlaying);
		Assert.False(crystal.GetComponent<Renderer>().enabled);

		GameObject.FindWithTag("Finish").transform.position = Player().transform.position;
		Until(() => Scene() == Scenes.World && Player());
		Assert.Equal(new[] { false, true, false }, GameManager.instance.GetLevelInformation(0, 0).aCrystals);
		// On the selector the found crystal turns opaque green while the other two keep their pale
		// colours.
		Assert.Equal(new[] { new Color(1, 0.66f, 0.66f, 0.33f), new Color(0, 1, 0, 1), new Color(0.66f, 0.66f, 1, 0.33f) },
			UnityEngine.Object.FindObjectOfType<LevelSelector>().GetComponentsInChildren<Image>(true).Select(i => i.color));

		LoadLevel();
		// Reloading the level marks crystal 1 as found from the saved flags.
		Assert.Equal(new[] { false, true, false }, UnityEngine.Object.FindObjectsOfType<Crystal>().OrderBy(c => c.index).Select(c => c.found));
	}

	[Theory]
	[InlineData("ItemHeart", 1000, 1, 0, 0)]
	[InlineData("ItemLife", 2000, 0, 1, 0)]
	[InlineData("ItemClock", 1000, 0, 0, 20)]
	public void ItemsGiveScoreAndAHeartALifeOrTime(string tag, int score, int hearts, int lives, int seconds)
	{
		LevelManager lm = EnterLevel();
		GameManager gm = GameManager.instance;
		int heartsBefore = gm.aPlayerInfo[0].hearts, livesBefore = gm.Lives, timeBefore = lm.currentTimeLeft;

		GameObject item = Trigger(tag, Player().transform.position);
		Host.Frame();
		Assert.Equal(score, lm.currentScore);
		Assert.Equal(heartsBefore + hearts, gm.aPlayerInfo[0].hearts);
		Assert.Equal(livesBefore + lives, gm.Lives);
		Assert.Equal(timeBefore + seconds, lm.currentTimeLeft);
		Assert.True(item.GetComponent<AudioSource>().isPlaying);
		Assert.False(item.GetComponent<Renderer>().enabled);
		// The item hides itself and plays its sound first, and is gone 31 frames later.
		Host.Frames(31);
		Assert.False(item);
	}

	[Fact]
	public void HurtZoneCostsAHeartWithAForcedJumpAndWithoutHeartALife()
	{
		LevelManager lm = EnterLevel();
		GameManager gm = GameManager.instance;
		GameObject zone = GameObject.FindWithTag("HurtZone");
		float y = Player().transform.position.y;

		zone.transform.position = Player().transform.position;
		// A second zone overlaps the first in the same frame, yet only one heart is lost, and the
		// player starts blinking.
		GameObject second = Trigger("HurtZone", Player().transform.position, null, typeof(HurtZone));
		Host.Frame();
		Assert.Equal(0, gm.aPlayerInfo[0].hearts);
		Assert.Equal(1, lm.currentHeartsLost);
		Assert.True(Controller().timeLeftBlinking > 0);
		zone.transform.position = second.transform.position = new Vector3(50, 0, 50);
		Host.Frames(10);
		Assert.True(Player().transform.position.y > y + 1);

		// The zone is touched again only once the heart timer, the blinking and the landing are
		// over; with no heart left it costs a life, 3 down to 2, and the level restarts.
		Until(() => gm.aPlayerInfo[0].timeLeftLosingHeart == 0 && Controller().timeLeftBlinking == 0 && Controller().pushable.isHitGround);
		zone.transform.position = Player().transform.position;
		Host.Frame();
		Assert.Equal(2, gm.Lives);
		Until(() => LevelManager.instance != lm, 200);
	}

	[Theory]
	[InlineData(0, false)]
	[InlineData(3, true)]
	public void DeadZoneCostsALifeAndRestartsTheLevelOrEndsTheGame(int livesLostBefore, bool gameOver)
	{
		LevelManager lm = EnterLevel();
		GameManager gm = GameManager.instance;
		// Three earlier life losses make this death the one that ends the game.
		for (int i = 0; i < livesLostBefore; i++) gm.PlayerLoseLife(0);
		int lives = gm.Lives;

		Trigger("DeadZone", Player().transform.position);
		Host.Frame();
		Assert.Equal(lives - 1, gm.Lives);
		Assert.True(Sound("LifeLost2D").isPlaying);
		Assert.True(gm.aPlayerInfo[0].isDead);
		Assert.Equal(gameOver, lm.messageText.enabled && lm.messageText.text == "GAME OVER!");

		Host.Frames(110);
		Assert.Equal(Scenes.Level, Scene());
		Until(() => Scene() != Scenes.Level || LevelManager.instance != lm, 200);
		Until(() => gm.GameStatus == (gameOver ? GameManager.GAMESTATUS.MENU_MAIN : GameManager.GAMESTATUS.GAME_LEVEL), 60);
		Assert.Equal(gameOver ? "Menu" : Scenes.Level, Scene());
	}

	[Fact]
	public void TimeCountsDownAndTimeUpCostsALifeAndRestarts()
	{
		LevelManager lm = EnterLevel();
		int time = lm.currentTimeLeft;
		Host.Frames(120);
		// The assertion expects 120 frames to take 2 seconds off the timer.
		Assert.Equal(time - 2, lm.currentTimeLeft);

		// Forcing the timer to 1 makes it run out within 60 frames, costing a life, and the
		// reloaded level starts again at 200 seconds.
		lm.currentTimeLeft = 1;
		Host.Frames(60);
		Assert.Equal(0, lm.currentTimeLeft);
		Assert.Equal("TIME UP!", lm.messageText.text);
		Assert.Equal(2, GameManager.instance.Lives);
		Until(() => LevelManager.instance != lm, 200);
		Host.Frame();
		Assert.Equal(200, LevelManager.instance.currentTimeLeft);
	}

	[Fact]
	public void ContinuePointRaisesTheContinueIndexAndTheRestartUsesItsStart()
	{
		LevelManager lm = EnterLevel();
		GameManager gm = GameManager.instance;
		Trigger("Continue", Player().transform.position, null, typeof(Continue)).GetComponent<Continue>().continueNumber = 2;
		Trigger("Continue", Player().transform.position + Vector3.right, null, typeof(Continue)).GetComponent<Continue>().continueNumber = 1;
		Host.Frame();
		Assert.Equal(2, gm.CurrentContinue);
		Assert.Equal(4000, lm.currentScore);

		Trigger("DeadZone", Player().transform.position);
		Until(() => LevelManager.instance != lm, 300);
		// After the death the reloaded level gets a start position for continue index 2 holding a
		// Player_0 child, and one frame later the player stands on it at (20, 3, 0) instead of the
		// usual start.
		Host.Build(() =>
		{
			StartPosition start = Scenes.Node("StartPosition_Continue", null, typeof(StartPosition)).GetComponent<StartPosition>();
			start.transform.position = new Vector3(20, 3, 0);
			start.continueIndex = 2;
			Scenes.Node("Player_0", start.transform);
		});
		Host.Frame();
		Assert.True(Player().transform.position == new Vector3(20, 3, 0));
	}

	[Fact]
	public void JumpZoneForcesAJumpScoresAndGoes()
	{
		LevelManager lm = EnterLevel();
		float y = Player().transform.position.y;
		GameObject spring = new GameObject("Spring");
		// The zone is parented to Spring, and that parent object is gone by the end of the frame
		// in which the zone scores its 500 points.
		Trigger("JumpZone", Player().transform.position, spring.transform);
		Host.Frame();
		Assert.Equal(500, lm.currentScore);
		Assert.False(spring);
		Host.Frames(10);
		Assert.True(Player().transform.position.y > y + 1);
	}

	[Fact]
	public void TeleportZoneMovesThePlayerToTheExitDoorAndWalksItOut()
	{
		EnterLevel();
		GameObject door = new GameObject("Door");
		door.transform.position = new Vector3(30, 0, 0);
		// The exit point is the child "1" of the door's Respawn child, so it lies at (30, 2.5, 0);
		// the Walk instruction under it faces +x and is absolute.
		Transform point = Scenes.Node("1", Scenes.Node("Respawn", door.transform).transform).transform;
		point.localPosition = new Vector3(0, 2.5f, 0);
		MoveInstructionProperties walk = Scenes.Node("Walk", point, typeof(MoveInstructionProperties)).GetComponent<MoveInstructionProperties>();
		walk.transform.rotation = Quaternion.LookRotation(Vector3.right);
		walk.absolute = true;
		// This instruction needs two players, so the single player gets only the Walk instruction.
		Scenes.Node("WalkWithTwo", point, typeof(MoveInstructionProperties)).GetComponent<MoveInstructionProperties>().minPlayer = 2;
		TeleportZoneProperties zone = Trigger("TeleportZone", Player().transform.position, null, typeof(TeleportZoneProperties)).GetComponent<TeleportZoneProperties>();
		zone.exitDoor = door;
		zone.delay = 0.5f;

		// With the 0.5 delay the player is still near the zone after 20 frames; 12 frames later it
		// is near the exit point and in scripted movement.
		Host.Frames(20);
		Assert.True(Player().transform.position.x < 1);
		Host.Frames(12);
		Assert.Equal(UniversalController3D.MOVEMENTSTATE.SCRIPTED, Controller().movementState);
		Assert.Single(Controller().aMoveInstructions);
		Assert.True((Player().transform.position - (new Vector3(30, 2.5f, 0))).magnitude < 0.5f);
		Until(() => Controller().movementState != UniversalController3D.MOVEMENTSTATE.SCRIPTED, 120);
		// The scripted walk ends about 5 units past the door along x, with z unchanged.
		Assert.Equal(35, Player().transform.position.x, 0);
		Assert.Equal(0, Player().transform.position.z, 1);
	}

	[Fact]
	public void PlayerHandsNothingOnWhileIgnoringTriggersNorTagsWithoutReceiver()
	{
		// Starting inside the ignore time means both triggers already overlap the player; 90
		// frames later the heart is still untouched, and the Decoration tag, which nothing
		// handles, raises no exception.
		LevelManager lm = EnterLevel(false);
		GameObject heart = Trigger("ItemHeart", Player().transform.position);
		Trigger("Decoration", Player().transform.position);
		Host.Frames(90);
		Assert.Equal(0, lm.currentScore);
		Assert.True(heart.GetComponent<Renderer>().enabled);
		Assert.Empty(Host.Exceptions);
	}
	#endregion

	#region HUD
	[Fact]
	public void HudShowsWorldTotalsOrLevelLivesScoreTimeAndCoins()
	{
		Game.StartWorld();
		// Empty labels are left out; in the world the score shows padded to seven characters and
		// the world label reads W-1 Green Hills.
		Assert.Equal(new[] { "x", "3", "      0", "0", "W-1 Green Hills", "0" }, Host.Labels.Where(l => l != ""));

		LevelManager lm = LoadLevel();
		GameObject.FindWithTag("Coin").transform.position = Player().transform.position;
		Host.Frame();
		// In the level the score reads "    100" after the coin, followed by the time left and the
		// coin count 1/1 with the best value.
		Assert.Equal(new[] { "x", "3", "    100", lm.currentTimeLeft.ToString(), "1/1 Best: 0" }, Host.Labels.Where(l => l != ""));

		// Opening the menu with return hides every HUD label.
		Game.Tap("return");
		Assert.Empty(Host.Labels);
	}

	[Fact]
	public void FadeTextureCoversTheScreenWhileTheSceneChanges()
	{
		Game.Boot();
		// The fade texture starts transparent; 15 frames after starting the game it is part-way,
		// and the Menu scene is still active when it reaches full cover.
		Assert.Equal(0, GUI.color.a);
		Game.Tap("space");
		Game.Tap("space");
		Game.Tap("space", 15);
		Assert.Equal("Menu", Scene());
		Assert.InRange(GUI.color.a, 0.3f, 0.7f);
		Until(() => GUI.color.a == 1);
		Assert.Equal("Menu", Scene());
	}
	#endregion
}

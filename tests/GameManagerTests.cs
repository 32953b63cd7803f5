/*
 * Checks how GameManager records finished levels, unlocks worlds and restores a save slot. Each
 * test boots the game first so that GameManager.instance exists. LevelCompleted takes 1-based
 * world and level numbers, while GetLevelInformation takes 0-based indices: completing (1, 1) is
 * read back at (0, 0). Slot data is seeded as PlayerPrefs keys made of slot, world and level
 * indices followed by a field name.
 */
using UnityEngine;
using Xunit;

public class GameManagerTests
{
	[Fact]
	public void LevelCompletedKeepsTheBestAndRefusesBadIndices()
	{
		Game.Boot();
		GameManager gm = GameManager.instance;

		Assert.True(gm.LevelCompleted(1, 1, 50, 3000, 2, new[] { true, false, false }, 0, 0));
		// The second run is worse on time (60 against 50), score and coins, so the stored values
		// stay 50, 3000 and 2. The crystal flags are merged to true, true, false.
		Assert.True(gm.LevelCompleted(1, 1, 60, 2000, 1, new[] { false, true, false }, 0, 0));

		GameManager.SLevelInformation level = gm.GetLevelInformation(0, 0);
		Assert.True(level.finished);
		Assert.Equal((50, 3000, 2), (level.time, level.score, level.coins));
		Assert.Equal(new[] { true, true, false }, level.aCrystals);

		// World 0 and level 0 are refused, as is 2 in either place. None of these calls changes
		// the stored score of 3000.
		Assert.False(gm.LevelCompleted(0, 1, 1, 9999, 9, new[] { true, true, true }, 0, 0));
		Assert.False(gm.LevelCompleted(2, 1, 1, 9999, 9, new[] { true, true, true }, 0, 0));
		Assert.False(gm.LevelCompleted(1, 0, 1, 9999, 9, new[] { true, true, true }, 0, 0));
		Assert.False(gm.LevelCompleted(1, 2, 1, 9999, 9, new[] { true, true, true }, 0, 0));
		Assert.Equal(3000, gm.GetLevelInformation(0, 0).score);
	}

	[Fact]
	public void UnlockLevelsByCoinsMarksOnlyFreshUnlocks()
	{
		MenuTests.Boot(true);
		GameManager gm = GameManager.instance;

		// On the first pass, world 0 and its first level become unlocked and marked fresh.
		gm.UnlockLevels();
		Assert.True(gm.GetWorldInformation(0).unlocked && gm.GetWorldInformation(0).unlockedFresh);
		Assert.True(gm.GetLevelInformation(0, 0).unlocked && gm.GetLevelInformation(0, 0).unlockedFresh);
		Assert.False(gm.GetWorldInformation(1).unlocked);
		Assert.False(gm.GetLevelInformation(1, 0).unlocked);
		Assert.Equal(1, gm.NumWorldsUnlocked);

		gm.LevelCompleted(1, 1, 30, 5100, 1, new bool[3], 0, 0);
		// UpdateTotalStats runs before the second UnlockLevels, which sees TotalCoins = 1. That
		// pass unlocks world 1 as fresh and clears the fresh marks on world 0.
		gm.UpdateTotalStats();
		gm.UnlockLevels();

		Assert.Equal(1, gm.TotalCoins);
		Assert.True(gm.GetWorldInformation(0).unlocked);
		Assert.False(gm.GetWorldInformation(0).unlockedFresh);
		Assert.False(gm.GetLevelInformation(0, 0).unlockedFresh);
		Assert.True(gm.GetWorldInformation(1).unlocked && gm.GetWorldInformation(1).unlockedFresh);
		Assert.True(gm.GetLevelInformation(1, 0).unlocked && gm.GetLevelInformation(1, 0).unlockedFresh);
		Assert.Equal(2, gm.NumWorldsUnlocked);
	}

	[Fact]
	public void UsedSlotsShowLivesScoreDateAndTime()
	{
		MenuTests.Boot(false, ("1_used", 1), ("1_lives", 4), ("1_score", 1234),
			("1_year", 2024), ("1_month", 3), ("1_day", 5), ("1_hour", 9), ("1_minute", 7));

		// The seeded fields are formatted into the slot info with two-digit month, day, hour and
		// minute, so 3, 5, 9 and 7 appear as 03, 05, 09 and 07. Slots with no seeded data show
		// EMPTY in the menu.
		Assert.Equal("Lives 4 | Score 1234 | Date 2024-03-05 | Time 09:07", GameManager.instance.aGameSlotUsed[1].info);
		Assert.Equal("Lives 4 | Score 1234 | Date 2024-03-05 | Time 09:07", MenuTests.SlotText(1));
		Assert.Equal("EMPTY", MenuTests.SlotText(0));
		Assert.Equal("EMPTY", MenuTests.SlotText(2));
	}

	[Fact]
	public void LoadGameRestoresTheSlotFromPlayerPrefs()
	{
		MenuTests.Boot(true, ("1_used", 1), ("1_lives", 5), ("1_score", 7100), ("1_coins", 1), ("1_crystals", 2),
			("1_0_-1_unlocked", 1), ("1_0_0_unlocked", 1), ("1_0_0_finished", 1), ("1_0_0_time", 42), ("1_0_0_score", 5100),
			("1_0_0_coins", 1), ("1_0_0_crystal1", 1),
			("1_1_-1_unlocked", 1), ("1_1_0_unlocked", 1), ("1_1_0_finished", 1), ("1_1_0_time", 30), ("1_1_0_score", 2000),
			("1_1_0_crystal2", 1));
		Game.Tap("space");
		// Down moves the menu selection to slot index 1, which CurrentGameSlot reports after
		// loading.
		Game.Tap("down");
		Game.Tap("space");
		Game.Tap("space", 500);

		GameManager gm = GameManager.instance;
		Assert.Equal(GameManager.GAMESTATUS.GAME_WORLD, gm.GameStatus);
		Assert.Equal(1, gm.CurrentGameSlot);
		Assert.Equal(5, gm.Lives);
		Assert.Equal((7100, 1, 2), (gm.TotalScore, gm.TotalCoins, gm.TotalCrystals));
		Assert.Equal((2, "Ice Caves"), (gm.CurrentWorldIndex, gm.CurrentWorldName));

		GameManager.SLevelInformation first = gm.GetLevelInformation(0, 0);
		Assert.True(first.finished);
		Assert.Equal((42, 5100, 1), (first.time, first.score, first.coins));
		// The crystal1 key sets aCrystals[1] and crystal2 sets aCrystals[2], so the key numbers
		// are array indices.
		Assert.Equal(new[] { false, true, false }, first.aCrystals);
		Assert.Equal(new[] { false, false, true }, gm.GetLevelInformation(1, 0).aCrystals);
		Assert.True(gm.GetWorldInformation(1).unlocked);
		// Unlocks restored from PlayerPrefs are not marked fresh.
		Assert.False(gm.GetWorldInformation(1).unlockedFresh);
		Assert.False(gm.GetLevelInformation(1, 0).unlockedFresh);
		Assert.Empty(Host.Exceptions);
	}
}

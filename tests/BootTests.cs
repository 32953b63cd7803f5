/*
 * Boots the game once and checks where it lands: main menu status, scene and start screen, the
 * first world and level read in, the first save slot shown as EMPTY, and the version label.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BootTests
{
	[Fact]
	public void BootReadsWorldsFillsSlotsAndOpensTheMainMenu()
	{
		Game.Boot();

		GameManager gm = GameManager.instance;
		Assert.Equal(GameManager.GAMESTATUS.MENU_MAIN, gm.GameStatus);
		Assert.Equal("Menu", SceneManager.GetActiveScene().name);
		Assert.Equal((int)MenuActions.MENUSCREEN.START, MenuManager.instance.currentScreen);
		Assert.Equal("Green Hills", gm.GetWorldInformation(0).name);
		Assert.Equal(1, gm.GetWorldInformation(0).numLevels);
		Assert.Equal("First Steps", gm.GetLevelInformation(0, 0).name);
		Assert.Equal("EMPTY", gm.aGameSlotUsed[0].info);
		Transform slots = MenuManager.instance.transform.GetChild((int)MenuActions.MENUSCREEN.SLOTS);
		Assert.Equal("EMPTY", slots.GetComponentInChildren<Button>().GetComponentInChildren<Text>().text);
		// Expected from the product name and version, "Game" and "1.0" in the Application stub.
		Assert.Equal("Game v1.0", MenuManager.instance.GetComponentsInChildren<Text>().First(t => t.name == "Text_Version").text);
		Assert.Empty(Host.Exceptions);
	}
}

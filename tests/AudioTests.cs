/*
 * Drives the whole game through the host and checks the audio manager: music takes the music
 * volume, world and level music fade over on a scene change, music still fades out while the game
 * is paused, and named sounds take the sound volume.
 */
using UnityEngine;
using Xunit;

public class AudioTests
{
	static AudioSource Sound(string name) { return AudioManager.instance.transform.Find(name).GetComponent<AudioSource>(); }

	[Fact]
	public void MusicPlaysWithTheMusicVolumeAndFadesOutOnSceneChange()
	{
		Game.StartWorld();
		AudioSource world = Sound("WorldMusic"), level = Sound("LevelMusic");
		Assert.True(world.isPlaying);
		Assert.True(world.loop);
		Assert.Equal(1, world.volume);
		Assert.False(level.isPlaying);
		AudioManager.instance.musicVolume = 0.4f;
		Host.Frame();
		Assert.Equal(0.4f, world.volume, 3);

		GameManager.instance.LoadLevelScene(1, 1);
		// From 0.4 the world music is expected to fall partway by 15 frames and to stop silent by
		// 35, and the level music to start at 0.4 by 45.
		Host.Frames(15);
		Assert.True(world.isPlaying);
		Assert.InRange(world.volume, 0.1f, 0.3f);
		Host.Frames(20);
		Assert.False(world.isPlaying);
		Assert.Equal(0, world.volume);
		Host.Frames(10);
		Assert.True(level.isPlaying);
		Assert.True(level.loop);
		Assert.Equal(0.4f, level.volume, 3);
	}

	[Fact]
	public void MusicFadesOutInRealTimeWhileTheGameIsPaused()
	{
		Game.StartWorld();
		Game.Tap("return");
		Game.Tap("down");
		Game.Tap("down");
		Game.Tap("down");
		Game.Tap("space");
		Game.Tap("space", 35);
		Assert.True(Time.timeScale < 0.01f);
		Assert.False(Sound("WorldMusic").isPlaying);
	}

	[Fact]
	public void NamedSoundsPlayWithTheSoundVolumeUnlessAskedNotToRestart()
	{
		Game.Boot();
		AudioManager.instance.soundVolume = 0.5f;
		Game.Tap("down", 1);
		AudioSource upDown = Sound("MenuUpDown2D");
		Assert.True(upDown.isPlaying);
		Assert.False(upDown.loop);
		Assert.Equal(0.5f, upDown.volume);
		Game.Tap("space", 20);
		AudioSource open = Sound("MenuOpen2D");
		Assert.True(open.isPlaying);
		Assert.Equal(0.5f, open.volume);

		// MenuOpen2D is still playing, so with true it must not restart, and it ends within 15
		// frames.
		AudioManager.instance.PlaySound("MenuOpen2D", true);
		Host.Frames(15);
		Assert.False(open.isPlaying);
		AudioManager.instance.PlaySound("NoSuchSound");
		Assert.Empty(Host.Exceptions);
	}
}

using System.Linq;
using UnityEngine;
using Xunit;

public class AudioTests
{
	/// <summary>
	/// The first pooled source playing a clip of that name, or null when none is.
	/// </summary>
	private static SASource Playing(string clipName)
	{
		return SimplyAudio.Instance.GetComponentsInChildren<SASource>()
			.FirstOrDefault(s => s.Source.isPlaying && s.Source.clip.name == clipName);
	}

	// Selects the trimmer and runs it over the hair; the finger stays down.
	private static void HoldTrimmerOnHair(HostRun run)
	{
		run.Frames(130);
		run.Tap("TrimmerIcon");
		run.Run("touch 0 512 420", "frames 1", "move 0 520 440", "frames 1", "move 0 500 460", "frames 1", "move 0 530 400", "frames 3");
	}

	// A tool that cuts hair plays its action sound as a one-shot effect.
	[Fact]
	public void ToolActionSoundPlaysAsEffect()
	{
		using (HostRun run = new HostRun("salon"))
		{
			HoldTrimmerOnHair(run);
			SASource effect = Playing("Trimmer toolActionSound");
			Assert.NotNull(effect);
			Assert.False(effect.PlayingLoop);
			run.Run("release 0", "frames 1");
		}
	}

	// The trimmer's buzz loops while held, keeps going through its fall-off after the release, then goes back to the pool.
	[Fact]
	public void LoopPlaysWhileHeldAndReturnsAfterFallOff()
	{
		using (HostRun run = new HostRun("salon"))
		{
			HoldTrimmerOnHair(run);
			SASource buzz = Playing("Trimmer trimmerBuzzSound");
			Assert.True(buzz.PlayingLoop);

			run.Run("release 0", "frames 2");
			Assert.True(buzz.PlayingLoop && buzz.Source.isPlaying);
			// A volume below the full loop level shows the fade is under way.
			Assert.True(buzz.Source.volume < buzz.VolumeMultiplier * buzz.LoopBaseVolume);

			// Ten frames after the release the fall-off must be over and the source stopped.
			run.Frames(8);
			Assert.False(buzz.PlayingLoop);
			Assert.False(buzz.Source.isPlaying);
		}
	}

	// Tapping the radio moves the music to the next track, then to the silent slot, then back to the first.
	[Fact]
	public void RadioCyclesTracksThroughSilence()
	{
		using (HostRun run = new HostRun("salon"))
		{
			MusicManager music = Game.Instance.musicManager;
			run.Frames(130);
			Assert.True(music.IsMusicPlaying());
			// The silent slot is the index equal to the track count, so this order holds only for
			// two tracks.
			int[] expected = { 1, 2, 0 };
			foreach (int track in expected)
			{
				run.Tap("Radio");
				run.Frames(4);
				Assert.Equal(track, music.GetCurrentTrack());
				Assert.Equal(track != music.GetTrackCount(), music.IsMusicPlaying());
			}
		}
	}
}

using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The cutting and beard tools through the salon scene: select a tool by tapping its icon, drag across the hair,
/// check the strands it crossed changed and the others did not. Screen layout (frame 130): head strands 0-27 on
/// an arc around (512, 440), strand 13 on top (root y 466, points up to y 505), strands 0 and 27 at the sides;
/// moustache 10, 12, 15, 17 around y 360; beard 28-33 from y 347 down to 322.
/// </summary>
public class ToolTestsCutting
{
	/// <summary>
	/// Indexes follow the layout above; Beard (30) lies among the beard strands 28 to 33.
	/// </summary>
	const int Top = 13, Left = 0, Right = 27, Beard = 30;
	const string AcrossTop = "drag 440 490 590 490 20";     // crosses the top strands, not the sides nor the beard
	/// <summary>
	/// y 335 lies within the beard's rows, from 347 down to 322.
	/// </summary>
	const string AcrossBeard = "drag 470 335 560 335 20";

	static Vector2[] Points(Hair h)
	{
		// Clone copies the points, so later snapshots are compared with a frozen copy and not with
		// the live array the simulation keeps moving.
		return (Vector2[])h.p.Clone();
	}

	static float[] Lengths()
	{
		return HostRun.Hairs.Select(h => h.length).ToArray();
	}

	static void AssertBeardUnchanged(float[] before)
	{
		Hair[] hairs = HostRun.Hairs;
		// Strands 28 to 33 are the beard.
		for (int i = 28; i < 34; i++)
		{
			// Exact equality: a strand no tool touched keeps exactly the same length.
			Assert.Equal(before[i], hairs[i].length);
		}
	}

	static void FoamAndShave(HostRun run)
	{
		run.Tap("ShavingFoamIcon");
		run.Run(AcrossBeard);
		run.Tap("BeardRazorIcon");
		run.Run(AcrossBeard);
	}

	// ---- one test per tool ----

	[Theory]
	[InlineData("CombIcon")]
	[InlineData("BrushIcon")]
	public void CombAndBrush_MoveCrossedStrands_ThenTheyFallBack(string icon)
	{
		using (HostRun run = HostRun.Salon())
		{
			Hair[] hairs = HostRun.Hairs;
			Vector2[] top = Points(hairs[Top]), left = Points(hairs[Left]), beard = Points(hairs[Beard]);
			run.Tap(icon);
			run.Run(AcrossTop);
			Vector2[] combed = Points(hairs[Top]);
			Assert.True((combed[3] - top[3]).magnitude > 0.1f);
			Assert.Equal(left, Points(hairs[Left]));
			Assert.Equal(beard, Points(hairs[Beard]));
			// A positive goDownFramesLeft means the strand has yet to fall back. Twenty frames
			// later, point 3 has moved away from where the comb left it.
			Assert.True(hairs[Top].goDownFramesLeft > 0);
			run.Frames(20);
			Assert.NotEqual(combed[3], hairs[Top].p[3]);
		}
	}

	[Fact]
	public void BeardBrush_MovesBeard_NotHead()
	{
		using (HostRun run = HostRun.Salon(3))
		{
			Hair[] hairs = HostRun.Hairs;
			Vector2[] beard = Points(hairs[Beard]), top = Points(hairs[Top]);
			run.Tap("BeardBrushIcon");
			run.Run(AcrossBeard);
			Assert.True((hairs[Beard].p[3] - beard[3]).magnitude > 0.05f);
			Assert.Equal(top, Points(hairs[Top]));
		}
	}

	[Fact]
	public void Scissors_ShortenCrossedStrands_AndDropPieces()
	{
		using (HostRun run = HostRun.Salon())
		{
			float[] before = Lengths();
			run.Tap("ScissorsIcon");
			// Only the trailing step count matches " 20", so this is the same line drawn in 10
			// steps.
			run.Run(AcrossTop.Replace(" 20", " 10"));
			Hair[] hairs = HostRun.Hairs;
			Assert.True(Object.FindObjectsOfType<HairCutoff>().Length > 0);
			Assert.True(hairs[Top].length < before[Top] - 0.1f);
			Assert.Equal(before[Left], hairs[Left].length);
			Assert.Equal(before[Right], hairs[Right].length);
			AssertBeardUnchanged(before);
		}
	}

	[Fact]
	public void Trimmer_ShavesToStubbleNearTheRoot()
	{
		using (HostRun run = HostRun.Salon())
		{
			run.Tap("TrimmerIcon");
			// y 460 runs close to the top strand's root at 466, inside the shaving range.
			run.Run("drag 440 460 590 460 20");
			Hair[] hairs = HostRun.Hairs;
			Assert.True(hairs[Top].isShaved);
			// A shaved strand is left as stubble of length 0.08.
			Assert.Equal(0.08f, hairs[Top].length, 3);
			Assert.False(hairs[Left].isShaved);
			Assert.False(hairs[Beard].isShaved);
		}
	}

	[Fact]
	public void HeadRazor_ShortensCrossedHeadStrandsOnce()
	{
		using (HostRun run = HostRun.Salon())
		{
			float[] before = Lengths();
			run.Tap("HeadRazorIcon");
			run.Run(AcrossTop);
			Hair[] hairs = HostRun.Hairs;
			// The razor takes off 0.049 once per drag, however many frames it spends on the
			// strand.
			Assert.Equal(before[Top] - 0.049f, hairs[Top].length, 3);
			Assert.False(hairs[Top].isShaved);
			Assert.Equal(before[Left], hairs[Left].length);
			AssertBeardUnchanged(before);
		}
	}

	[Fact]
	public void ShavingFoam_AddsFoamToCrossedBeard()
	{
		using (HostRun run = HostRun.Salon(3))
		{
			run.Tap("ShavingFoamIcon");
			run.Run(AcrossBeard);
			Hair[] hairs = HostRun.Hairs;
			Assert.Contains(hairs[Beard].attachedParticles, p => p.type == HairAttachedParticleType.ShavingFoam);
			Assert.Empty(hairs[Top].attachedParticles);
		}
	}

	// Razor: an unfoamed strand is shortened by a step; a foamed one is shaved off (invisible).
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void BeardRazor_ShortensBare_ShavesFoamed(bool foam)
	{
		using (HostRun run = HostRun.Salon(3))
		{
			float[] before = Lengths();
			if (foam)
			{
				run.Tap("ShavingFoamIcon");
				run.Run(AcrossBeard);
			}
			run.Tap("BeardRazorIcon");
			run.Run(AcrossBeard);
			Hair beard = HostRun.Hairs[Beard];
			Assert.Equal(foam, beard.isShaved);
			Assert.Equal(foam, beard.customLineRenderer.isInvisible);
			// A foamed strand drops to 0.08 stubble; a bare one loses one 0.049 step.
			Assert.Equal(foam ? 0.08f : before[Beard] - 0.049f, beard.length, 3);
			Assert.Equal(before[Top], HostRun.Hairs[Top].length);
		}
	}

	// Strands start at their maximum length: one cut by the scissors grows back, one still at its maximum stays.
	[Fact]
	public void GrowLotion_LengthensCutStrands_UpToTheirMaximum()
	{
		using (HostRun run = HostRun.Salon())
		{
			float[] before = Lengths();
			run.Tap("ScissorsIcon");
			// A short scissors cut over the top strands only, which leaves the sides at their
			// maximum length.
			run.Run("drag 440 490 510 490 10");
			float cut = HostRun.Hairs[Top].length;
			Assert.True(cut < before[Top]);
			Assert.Equal(before[Right], HostRun.Hairs[Right].length);
			run.Tap("GrowIcon");
			run.Run("drag 440 480 630 480 40");
			Hair[] hairs = HostRun.Hairs;
			Assert.True(hairs[Top].length > cut + 0.1f);
			// Strand 21 is crossed by the lotion but is still at its maximum length, so it stays
			// as it was.
			Assert.Equal(before[21], hairs[21].length);   // crossed, at its maximum
			Assert.Equal(before[Left], hairs[Left].length);
			AssertBeardUnchanged(before);
		}
	}

	// A shaved strand regrows a step each frame the lotion touches it, and is stubble until its shave factor is full.
	[Fact]
	public void GrowLotion_RegrowsShavedStrandGradually()
	{
		using (HostRun run = HostRun.Salon())
		{
			run.Tap("TrimmerIcon");
			run.Run("drag 440 460 590 460 20");
			run.Tap("GrowIcon");
			// A two-frame touch lets the lotion act for one short contact, which leaves the strand
			// shaved at factor 0.08.
			run.Run("touch 0 503 470", "frames 2", "release 0", "frames 2");
			Hair top = HostRun.Hairs[Top];
			Assert.True(top.isShaved);
			Assert.Equal(0.08f, top.shaveFactor, 3);
			run.Run("drag 440 470 590 470 30");
			Assert.False(top.isShaved);
			Assert.True(top.length > 0.2f);
		}
	}

	// Shaved again after it grew back, a beard strand starts its regrowth over.
	[Fact]
	public void BeardLotion_RegrowsReshavedStrandGradually()
	{
		using (HostRun run = HostRun.Salon(3))
		{
			FoamAndShave(run);
			run.Tap("BeardLotionIcon");
			// Eighty steps keep the lotion on the strand long enough to grow it back unshaved.
			run.Run("drag 470 340 560 340 80");
			Hair beard = HostRun.Hairs[Beard];
			Assert.False(beard.isShaved);
			FoamAndShave(run);
			Assert.True(beard.isShaved);
			run.Tap("BeardLotionIcon");
			// One brief touch after the second shave leaves a shave factor of 0.08 again, so
			// regrowth has started over.
			run.Run("touch 0 515 335", "frames 2", "release 0", "frames 2");
			Assert.True(beard.isShaved);
			Assert.Equal(0.08f, beard.shaveFactor, 3);
		}
	}

	[Fact]
	public void BeardLotion_LengthensBeardOnly()
	{
		using (HostRun run = HostRun.Salon(3))
		{
			float[] before = Lengths();
			run.Tap("BeardScissorsIcon");
			run.Run(AcrossBeard);
			float cut = HostRun.Hairs[Beard].length;
			Assert.True(cut < before[Beard]);
			run.Tap("BeardLotionIcon");
			// The second drag crosses the head, to show the beard lotion leaves head strands
			// alone.
			run.Run("drag 470 335 560 335 20", "drag 420 470 600 470 20");
			Hair[] hairs = HostRun.Hairs;
			Assert.True(hairs[Beard].length > cut + 0.02f);
			Assert.Equal(before[Top], hairs[Top].length);
		}
	}

	[Theory]
	[InlineData("BraidSmallIcon", ToolBraider.BraidSizeType.Small)]
	[InlineData("BraidBigIcon", ToolBraider.BraidSizeType.Big)]
	public void Braider_BraidsOneStrand(string icon, ToolBraider.BraidSizeType size)
	{
		using (HostRun run = HostRun.Salon())
		{
			run.Tap(icon);
			run.Run("touch 0 503 500", "frames 5", "move 0 520 540", "frames 30", "release 0", "frames 10");
			Assert.Equal(size, ((ToolBraider)Game.Instance.toolManager.selectedTool).activeBraidType.braidSizeType);
			Hair[] hairs = HostRun.Hairs;
			Assert.Equal(HairTypeEnum.Braid, hairs[Top].hairType);
			// Exactly one strand is braided.
			Assert.Single(hairs, h => h.hairType == HairTypeEnum.Braid);
		}
	}

	// A strand let go while still being braided and then curled leaves the braid: it curls and is braided no further.
	[Fact]
	public void Braider_CurlingAStrandStillBeingBraidedLeavesTheBraid()
	{
		using (HostRun run = HostRun.Salon())
		{
			run.Tap("BraidSmallIcon");
			// Let go after only three frames, the strand is still marked as being braided.
			run.Run("touch 0 503 500", "frames 3", "move 0 520 540", "frames 3", "release 0", "frames 1");
			Assert.True(HostRun.Hairs[Top].braidHair);
			run.Tap("CurlIcon");
			run.Run(AcrossTop, "frames 10");
			Hair top = HostRun.Hairs[Top];
			Assert.Equal(HairTypeEnum.Curly, top.hairType);
			Assert.Equal(HairTypeEnum.Curly, top.targetHairType);
			Assert.False(top.braidHair);
		}
	}

	// The band hooks the strands under the finger and pulls them; pulled past their length it lets go.
	[Fact]
	public void Band_HooksAndReleasesStrand()
	{
		using (HostRun run = HostRun.Salon())
		{
			Hair[] hairs = HostRun.Hairs;
			Vector2[] left = Points(hairs[Left]);
			run.Tap("BandIcon");
			run.Run("touch 0 503 500", "frames 3", "move 0 503 510", "frames 5");
			// distances[0] is -1 while a strand is hooked and 0 otherwise.
			Assert.Equal(-1f, hairs[Top].distances[0]);
			Assert.Equal(0f, hairs[Left].distances[0]);
			Vector2 pulled = hairs[Top].p[3];
			// A further 90 pixels pulls the strand past its length, and the band lets go.
			run.Run("move 0 503 600", "frames 2");
			Assert.Equal(0f, hairs[Top].distances[0]);
			run.Run("frames 10");
			Assert.NotEqual(pulled, hairs[Top].p[3]);
			run.Run("release 0", "frames 2");
			Assert.Equal(left, Points(hairs[Left]));
		}
	}

	// ---- rules ----

	// A head-only tool leaves the beard; a smart tool takes the location of the hair touched first.
	[Theory]
	[InlineData("HeadRazorIcon", false)]
	[InlineData("RazorIcon", true)]
	public void Razor_LocationFilter(string icon, bool beardAffected)
	{
		using (HostRun run = HostRun.Salon())
		{
			float[] before = Lengths();
			run.Tap(icon);
			// AcrossBeard touches beard strands first, so the smart razor takes the beard as its
			// location.
			run.Run(AcrossBeard);
			Assert.Equal(beardAffected, HostRun.Hairs[Beard].length < before[Beard]);
		}
	}

	// The trimmer shaves within 0.07 of the root; further out it cuts like the scissors.
	[Fact]
	public void Trimmer_CutsWithoutShavingFurtherOut()
	{
		using (HostRun run = HostRun.Salon())
		{
			float before = HostRun.Hairs[Top].length;
			run.Tap("TrimmerIcon");
			// y 495 is well past 0.07 from the root at 466, so the trimmer cuts without shaving.
			run.Run("drag 440 495 590 495 20");
			Hair top = HostRun.Hairs[Top];
			Assert.False(top.isShaved);
			Assert.True(top.length < before);
		}
	}

	// Cut close to the root, a head strand keeps the scissors' minimum length of 0.1.
	[Fact]
	public void Scissors_KeepMinimumLength()
	{
		using (HostRun run = HostRun.Salon())
		{
			run.Tap("ScissorsIcon");
			// y 469 is just above the top strand's root at 466. The cut there is clamped to the
			// 0.1 minimum.
			run.Run("drag 490 469 530 469 5");
			Assert.Equal(0.1f, HostRun.Hairs[Top].length, 3);
		}
	}
}

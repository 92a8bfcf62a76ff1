using UnityEngine;
using Xunit;

/// <summary>The customer's hair strands in the salon: the hair variation they start with, falling back after a comb, and a frame's rasterisation.</summary>
public class HairTests
{
	[Fact]
	public void StrandsStartWithTheHairVariation()
	{
		using (HostRun run = new HostRun("salon"))
		{
			run.Frames(2);
			Character character = Game.Instance.characterManager.characterInstance;
			SerializedHairStrand[] saved = character.hairVariation.hairs;
			Hair[] hairs = character.characterHairs.hairs;

			Assert.Equal(saved.Length, hairs.Length);
			for (int i = 0; i < hairs.Length; i++)
			{
				CustomLineRenderer line = hairs[i].customLineRenderer;
				Color32[] colors = line.hairRenderer.colors;
				Color32[] savedColors = saved[i].hairColor.meshColors;
				Assert.Equal(saved[i].length, hairs[i].length);
				// Index 3 needs at least four points, and index 4 below needs at least five
				// colours.
				Assert.Equal(saved[i].pointPositions[3], hairs[i].p[3]);
				// Each point has two vertices from indexOffset into the colour array, so with
				// indexOffset 40 and vertexCount 10 the last index is 59.
				Assert.Equal(savedColors[savedColors.Length - 1], colors[line.indexOffset + line.vertexCount * 2 - 1]);
				Assert.Equal(savedColors[4], colors[line.indexOffset + 4]);
			}
			// the colour a strand was given can be copied onto it again
			Assert.Same(saved[0].hairColor.meshColors, hairs[0].hairColor.Clone(hairs[0]).Clone(hairs[0]).meshColors);
		}
	}

	// A frame's rasterisation eases a moved strand part of the way (a shaved strand before it snaps on its own)
	// and takes one frame off its width animation.
	[Fact]
	public void RasterisationStepsEachStrandByOneFrame()
	{
		using (HostRun run = HostRun.Salon())
		{
			Hair[] hairs = HostRun.Hairs;
			hairs[0].isShaved = true;
			hairs[0].UpdatePositions();
			// This needs at least 14 strands.
			Hair top = hairs[13];
			top.p[3].x += 0.1f;
			top.UpdatePositions();
			top.UpdateAnimatedWidth(1f);
			run.Frames(1);

			Assert.NotEqual(top.p[3], top.lerpedP[3]);
			Assert.True(top.hairIsDirty);
			// The width factor starts at 1 and loses one frame's time, so at 1/30 s it ends near
			// 0.967.
			Assert.Equal(1f - Game.deltaTime, top.customLineRenderer.animateSinusoidalGrowFactor, 3);
		}
	}

	[Fact]
	public void CombedStrandsFallBackDown()
	{
		using (HostRun run = new HostRun("salon"))
		{
			run.Frames(170);
			Hair[] hairs = Game.Instance.characterManager.characterInstance.characterHairs.hairs;
			Vector2 icon = run.Point("CombIcon");
			run.Run(HostRun.Format("touch 0 {0} {1}", icon.x, icon.y), "frames 2", HostRun.Format("move 0 {0} 250", icon.x), "frames 2");
			// The comb sweeps down at x 580, from y 360 to 510 in six moves.
			for (int y = 360; y <= 510; y += 30)
			{
				run.Run("move 0 580 " + y, "frames 1");
			}
			// The strand the comb lifted highest
			Hair hair = hairs[0];
			for (int i = 0; i < hairs.Length; i++)
			{
				if (TipY(hairs[i]) > TipY(hair))
				{
					hair = hairs[i];
				}
			}
			run.Run("release 0", "frames 1");
			float lifted = TipY(hair);
			Assert.True(hair.goDownFramesLeft > 0);

			run.Frames(30);
			Assert.Equal(0, hair.goDownFramesLeft);
			// The tip must sink at least 0.02 world units; the message gives both heights.
			Assert.True(TipY(hair) < lifted - 0.02f, lifted + " -> " + TipY(hair));
		}
	}

	private static float TipY(Hair hair)
	{
		// The world height of the last point, converted through the strand's transform.
		return hair.trans.TransformPoint(hair.p[hair.hairPointsCount - 1]).y;
	}
}

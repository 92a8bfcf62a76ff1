using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The styling, washing, colouring, accessory and photo tools, each selected from its icon in the salon and used on
/// the hair with a drag, and the rules they rest on. The head hangs around screen (512, 420): a drag along y 470 from
/// x 400 to 470 crosses the strands on the left of the head (3..11) and none on the right (20..27).
/// </summary>
public class ToolTestsStyling
{
	/// <summary>
	/// The tool currently selected in the salon's tool manager.
	/// </summary>
	static Tool Selected
	{
		get { return Game.Instance.toolManager.selectedTool; }
	}

	/// <summary>
	/// Drags from (400, 470) to (470, 470) over the given number of frames, across strands 3..11
	/// only, then runs 5 more frames.
	/// </summary>
	static void DragLeftOfHead(HostRun run, int frames = 20)
	{
		run.Run("drag 400 470 470 470 " + frames, "frames 5");
	}

	static Color32 Tip(Hair hair)
	{
		CustomLineRenderer line = hair.customLineRenderer;
		// A strand's colours start at indexOffset and span vertexCount * 2 entries, so this is its
		// last one: offset 40 with 10 vertices reads index 59.
		return line.hairRenderer.colors[line.indexOffset + line.vertexCount * 2 - 1];
	}

	// ---- one test per tool ----

	[Theory]
	[InlineData("CurlIcon", HairTypeEnum.Curly)]
	[InlineData("FrizzIcon", HairTypeEnum.Wavy)]
	[InlineData("AfroIcon", HairTypeEnum.Afro)]
	public void HairTypeTool_ChangesTheCrossedStrands(string icon, HairTypeEnum type)
	{
		using (HostRun run = HostRun.Salon())
		{
			run.Tap(icon);
			DragLeftOfHead(run);

			Assert.Equal(type, HostRun.Hairs[5].hairType);
			Assert.True(HostRun.Hairs[5].hairTypeFactor > 0f);
			// Strand 24 lies right of the head, so the drag never reaches it.
			Assert.Equal(HairTypeEnum.Straight, HostRun.Hairs[24].hairType);
		}
	}

	[Fact]
	public void Straighten_MakesCurledStrandsStraight()
	{
		using (HostRun run = HostRun.Salon())
		{
			run.Tap("CurlIcon");
			DragLeftOfHead(run);
			run.Tap("StraightenIcon");
			// The straightening drag takes 40 frames, twice the curl's, and the factor is expected
			// back at exactly 0.
			DragLeftOfHead(run, 40);

			Assert.Equal(ToolType.Straighten, Selected.type);
			Assert.Equal(HairTypeEnum.Straight, HostRun.Hairs[5].hairType);
			Assert.Equal(0f, HostRun.Hairs[5].hairTypeFactor);
		}
	}

	// ToolPaint.Paint colours and marks painted only the strands it sprayed (not every strand after the first).
	[Fact]
	public void Paint_ColoursSprayedStrandsWithThePickedGradient()
	{
		using (HostRun run = HostRun.Salon(2))
		{
			// The tap at (300, 70) picks the colour the can sprays; the tip check below expects it
			// to be blue.
			run.Run("touch 0 300 70", "frames 2", "release 0", "frames 20");
			run.Tap("CanBigIcon");
			// Strand 24 is never sprayed, so its tip must match this value afterwards.
			Color32 before = Tip(HostRun.Hairs[24]);
			DragLeftOfHead(run);

			ToolPaint paint = (ToolPaint)Selected;
			Assert.Equal(PaintSizeType.Big, paint.paintSize);
			Assert.True(Tip(HostRun.Hairs[9]).b > Tip(HostRun.Hairs[9]).r, "the picked blue shows on the tip");
			Assert.Equal(before, Tip(HostRun.Hairs[24]));
			Assert.True(HostRun.Hairs[9].isPainted);
			Assert.False(HostRun.Hairs[24].isPainted);
			// Strand 30 belongs to the beard and is not crossed by the drag either.
			Assert.False(HostRun.Hairs[30].isPainted);
		}
	}

	[Fact]
	public void Shower_WetsOnlyTheStrandsUnderTheHandle()
	{
		using (HostRun run = HostRun.Salon(1))
		{
			Vector2 icon = run.Point("ShowerIcon");
			// The handle is dragged off the icon and held over (512, 520) for 40 frames; releasing
			// it puts the shower back and leaves no tool selected.
			run.Run(HostRun.Format("touch 0 {0} {1}", icon.x, icon.y), "frames 2", HostRun.Format("move 0 {0} 300", icon.x), "frames 2", "move 0 512 520", "frames 40");
			Assert.Equal(ToolType.Shower, Selected.type);
			Assert.True(((ToolShower)Selected).showerHandleGrabbed);
			run.Run("release 0", "frames 5");

			Assert.True(HostRun.Hairs[14].wetFactor > 0.1f);
			Assert.True(HostRun.Hairs[30].wetFactor > 0.1f, "the beard is under the handle too");
			// Strands 24 and 27 are not under the handle and stay fully dry.
			Assert.Equal(0f, HostRun.Hairs[24].wetFactor);
			Assert.Equal(0f, HostRun.Hairs[27].wetFactor);
			Assert.Equal(ToolType.None, Selected.type);
		}
	}

	// Shampoo reaches strands only as attached particles (ToolShavingFoam → Hair.PlayParticle sets shampooFactor 60);
	// the strands are made wet and soaped here directly.
	static void WetAndSoap()
	{
		foreach (Hair hair in HostRun.Hairs)
		{
			hair.wetFactor = 0.3f;
			hair.shampooFactor = 60f;
		}
	}

	[Fact]
	public void Towel_DriesAndClearsShampooOnTheCrossedStrands()
	{
		using (HostRun run = HostRun.Salon(1))
		{
			run.Tap("TowelIcon");
			WetAndSoap();
			DragLeftOfHead(run);

			Assert.True(HostRun.Hairs[5].wetFactor < 0.3f);
			Assert.True(HostRun.Hairs[5].shampooFactor < 0f);
			// The beard strand is not crossed, so both of its values stay as they were set.
			Assert.Equal(0.3f, HostRun.Hairs[30].wetFactor);
			Assert.Equal(60f, HostRun.Hairs[30].shampooFactor);
		}
	}

	[Fact]
	public void Blowdryer_DriesAndClearsShampooOnEveryStrand()
	{
		using (HostRun run = HostRun.Salon(1))
		{
			run.Tap("BlowdryierIcon");
			WetAndSoap();
			DragLeftOfHead(run);

			// The blow-dryer reaches every strand, even those off the drag path.
			foreach (Hair hair in HostRun.Hairs)
			{
				Assert.Equal(0f, hair.wetFactor);
				Assert.True(hair.shampooFactor < 0f);
			}
		}
	}

	[Fact]
	public void Shampoo_IsSelectedAndListedAsUnimplemented()
	{
		using (HostRun run = HostRun.Salon(1))
		{
			run.Tap("ShampooIcon");
			DragLeftOfHead(run);

			Assert.Equal(ToolType.Shampoo, Selected.type);
			Assert.Contains(ToolType.Shampoo, Game.Instance.toolManager.GetUnimplementedToolTypes());
			Assert.Equal(HairTypeEnum.Straight, HostRun.Hairs[5].hairType);
		}
	}

	// The photo is saved as a PNG with the watermark in its bottom right corner (cut at the left edge when wider than the
	// photo) and reported to analytics with the character and the cloth it wears.
	[Theory]
	[InlineData(64)]
	[InlineData(1100)]
	public void Photo_SavesAPng(int watermarkWidth)
	{
		string album = Path.Combine(Path.GetTempPath(), "ToolTestsStyling-" + Guid.NewGuid().ToString("N"));
		// Set before the salon starts so the photo is saved into this unique folder; it is cleared
		// and the folder removed in finally.
		Environment.SetEnvironmentVariable("HAIRSALON_ALBUM_DIR", album);
		try
		{
			using (HostRun run = HostRun.Salon(5))
			{
				ToolGUIPhoto gui = UnityEngine.Object.FindObjectOfType<ToolGUIPhoto>();
				gui.watermarkTexture = new Texture2D(watermarkWidth, 32);
				Color32[] red = new Color32[watermarkWidth * 32];
				Array.Fill(red, new Color32(255, 0, 0, 255));
				gui.watermarkTexture.SetPixels32(red);
				run.Tap("PhotoIcon");
				run.Frames(30);

				Texture2D shot = ((ToolPhoto)Game.Instance.toolManager.ToolTypeToTool(ToolType.Photo)).Screenshot;
				// GetPixels32 runs from the bottom row up, so this reads row 6 of a 1024-wide
				// shot. With width 64 the column is 1024 - 64 - 42 = 918; with 1100 it falls below
				// 0 and is held at 0.
				Assert.Equal(new Color32(255, 0, 0, 255), shot.GetPixels32()[6 * 1024 + Math.Max(0, 1024 - watermarkWidth - 42)]);

				string saved = Telvelix.Camera.ImageSaver.LastSavedPath;
				Assert.StartsWith(album, saved);
				byte[] png = File.ReadAllBytes(saved);
				// Every PNG file starts with the byte 0x89 followed by "PNG".
				Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new byte[] { png[0], png[1], png[2], png[3] });
				MelreDor.AnalyticsEvent photo = MelreDor.Controller.Instance.Analytics.Events.Find(e => e.Name == "[In App]-Photo Taken");
				Assert.Equal("Anton", photo.Data["Character Name"]);
				Assert.Equal(Game.Instance.characterManager.characterInstance.characterClothes.GetCloth().name, photo.Data["Clothes Name"]);
			}
		}
		finally
		{
			Environment.SetEnvironmentVariable("HAIRSALON_ALBUM_DIR", null);
			if (Directory.Exists(album))
			{
				Directory.Delete(album, true);
			}
		}
	}

	[Fact]
	public void FaceChanger_ChangesThePose()
	{
		using (HostRun run = HostRun.Salon(5))
		{
			run.Tap("FaceChangerIcon");
			run.Frames(20);

			Assert.Equal(ToolType.PhotoFaceChanger, Selected.type);
			Assert.Equal(CharacterLoopType.Photofaces, Game.Instance.characterManager.characterInstance.characterAnimation.currentLoopType);
		}
	}

	// ---- rules ----

	// ToolCurlStraightenFrizz.DoAction skips shaved strands.
	[Fact]
	public void HairTypeTool_LeavesShavedStrands()
	{
		using (HostRun run = HostRun.Salon())
		{
			HostRun.Hairs[5].isShaved = true;
			run.Tap("CurlIcon");
			DragLeftOfHead(run);

			Assert.Equal(HairTypeEnum.Straight, HostRun.Hairs[5].hairType);
			// Strand 6 is crossed and curled, which shows the drag reached the shaved strand too.
			Assert.Equal(HairTypeEnum.Curly, HostRun.Hairs[6].hairType);
		}
	}

	// Hair.UpdateColors (called by shower, towel and blow-dryer) keeps wetFactor within 0..0.4.
	[Theory]
	[InlineData(0.9f, 0.4f)]
	[InlineData(-0.3f, 0f)]
	public void WetFactor_IsClampedToItsRange(float wet, float expected)
	{
		using (HostRun run = HostRun.Salon())
		{
			HostRun.Hairs[5].wetFactor = wet;
			HostRun.Hairs[5].UpdateColors();

			Assert.Equal(expected, HostRun.Hairs[5].wetFactor);
		}
	}
}

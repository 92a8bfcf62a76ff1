/*
 * Each test starts the salon through HostRun, advances it by frame counts and then checks the
 * customer's animation clips, loop type, screen position or playing sounds. The helpers below look
 * up the current customer, its Animation component and a world point's screen position afresh on
 * every call. Because every test wraps its HostRun in a using block, any exception logged during
 * the frames fails that test when it is disposed.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The customer in the salon: entering, idling, reactions to tools, photo faces and entry sounds.</summary>
public class CharacterTests
{
	/// <summary>
	/// Looked up on every call, so code after a frame step reads whatever instance the character
	/// manager holds at that moment.
	/// </summary>
	private static Character Customer()
	{
		return Game.Instance.characterManager.characterInstance;
	}

	private static Animation Anim(Character character)
	{
		return character.characterGameObject.GetComponent<Animation>();
	}

	/// <summary>
	/// Gives pixel coordinates; the tests compare its x against a screen-centre range or against
	/// Screen.width.
	/// </summary>
	private static Vector3 OnScreen(Vector3 world)
	{
		return Game.Instance.cameraManager.mainCamera.WorldToScreenPoint(world);
	}

	[Fact]
	public void ScissorStrokeTriggersReaction()
	{
		using (HostRun run = new HostRun("salon"))
		{
			run.Frames(170);
			Vector2 icon = run.Point("ScissorsIcon");
			// Presses the scissors icon and lifts the finger to y 250, carrying the tool off the
			// icon before the stroke.
			run.Run(HostRun.Format("touch 0 {0} {1}", icon.x, icon.y), "frames 2", HostRun.Format("move 0 {0} 250", icon.x), "frames 2");
			// Moves to x 400, 440, 480, 520, 560 and 600 along y 490, with one frame after each
			// move.
			for (int x = 400; x <= 600; x += 40)
			{
				run.Run("move 0 " + x + " 490", "frames 1");
			}
			run.Run("release 0", "frames 1");

			Assert.True(Anim(Customer()).IsPlaying("reaction_small_start"));
			Assert.Equal(CharacterLoopType.ReactionExpressionSmall, Customer().characterAnimation.currentLoopType);
		}
	}

	[Theory]
	[InlineData(CharacterReactionExpression.Mega, "reaction_big_start", CharacterLoopType.ReactionExpressionBig)]
	public void ToolExpressionsPlayTheirClips(CharacterReactionExpression expression, string clip, CharacterLoopType loop)
	{
		using (HostRun run = new HostRun("salon"))
		{
			run.Frames(170);
			// Calls the reaction directly rather than through a tool, then waits one frame for the
			// clip to start.
			Customer().characterAnimation.ToolReactionExpression(expression);
			run.Frames(1);

			Assert.True(Anim(Customer()).IsPlaying(clip));
			Assert.Equal(loop, Customer().characterAnimation.currentLoopType);
		}
	}

	[Fact]
	public void PhotoStationLoopsPhotoFacesInView()
	{
		using (HostRun run = new HostRun("salon"))
		{
			run.Frames(130);
			// Five strip drags with 25 frames each, after which the photo station must be current.
			for (int i = 0; i < 5; i++)
			{
				run.Run("drag 200 150 800 150 10", "frames 25");
			}
			Character character = Customer();
			Assert.Equal(StationType.Photo, Game.Instance.stationManager.station.type);
			Assert.InRange(OnScreen(character.characterHairs.hairCenter.position).x, 412f, 612f);

			HashSet<string> faces = new HashSet<string>();
			// Polls 60 single frames for the three photo-face idle clips; seeing at least two
			// distinct faces shows the loop switches between them.
			for (int frame = 0; frame < 60; frame++)
			{
				run.Frames(1);
				for (int face = 1; face <= 3; face++)
				{
					if (Anim(character).IsPlaying("boy1_photo_face" + face + "_idle"))
					{
						faces.Add("face" + face);
					}
				}
			}
			Assert.Equal(CharacterLoopType.Photofaces, character.characterAnimation.currentLoopType);
			Assert.True(faces.Count >= 2, string.Join(",", faces));
		}
	}

	[Fact]
	public void EntryPlaysVoiceFootstepsAndSit()
	{
		using (HostRun run = new HostRun("salon"))
		{
			HashSet<string> heard = new HashSet<string>();
			for (int frame = 0; frame < 100; frame++)
			{
				run.Frames(1);
				// A clip counts as heard if any child source is playing it on any of the first 100
				// frames.
				foreach (SASource source in SimplyAudio.Instance.GetComponentsInChildren<SASource>())
				{
					if (source.Source.isPlaying && source.Source.clip != null)
					{
						heard.Add(source.Source.clip.name);
					}
				}
			}
			Assert.Contains("Anton_Enter", heard);
			Assert.Contains("footstep", heard);
			Assert.Contains("sit", heard);
		}
	}

	[Fact]
	public void EnterWindowIsTheLengthOfTheEnterClipPlayed()
	{
		using (HostRun run = new HostRun("salon"))
		{
			run.Frames(130);
			CharacterAnimationSystem animationSystem = Customer().characterAnimation;
			Animation animation = Anim(Customer());
			// Reads the private measured entry length through reflection.
			FieldInfo measured = typeof(CharacterAnimationSystem).GetField("_enterAnimationLength", BindingFlags.Instance | BindingFlags.NonPublic);
			// Two Enter clips of different lengths: each entry picks one at random
			for (int i = 0; i < 8; i++)
			{
				animationSystem.RefreshReactions();
				animationSystem.PlayEnter();
				run.Frames(1);
				string played = animation.IsPlaying("boy1_enter") ? "boy1_enter" : "boy1_enter_wave";
				// Exactly one of the two Enter clips must be playing, and the stored length must
				// equal that clip's length.
				Assert.NotEqual(animation.IsPlaying("boy1_enter"), animation.IsPlaying("boy1_enter_wave"));
				Assert.Equal(animation.GetClip(played).length, (float)measured.GetValue(animationSystem));
			}
		}
	}

	// A repeating animation listing a clip the customer lacks skips it and plays the listed clip it has, every frame without fault.
	[Fact]
	public void RepeatingAnimationSkipsAMissingClip()
	{
		using (HostRun run = new HostRun("salon"))
		{
			run.Frames(130);
			RepeatingCharacterAnimation repeating = new RepeatingCharacterAnimation(Customer().characterGameObject,
				new List<string>(new[] { "no_such_clip", "reaction_small_start" }), new List<string>(), 1, 1f, false, 1f, 0.9f);
			bool played = false;
			for (int frame = 0; frame < 90; frame++)
			{
				// Steps the repeating animation by hand by 1/30 s before each of 90 frames.
				repeating.CheckAnimationDidFinish(1f / 30f);
				run.Frames(1);
				played |= Anim(Customer()).IsPlaying("reaction_small_start");
			}
			Assert.True(played);
		}
	}

	[Fact]
	public void HiddenCharacterIsParkedOffScreenRightInTheChairSpace()
	{
		using (HostRun run = new HostRun("salon"))
		{
			run.Frames(130);
			Character character = Customer();
			// Scale and position are set first, so the checks show that hiding keeps y at 0.2 but
			// replaces x.
			character.transform.localScale = Vector3.one * 0.5f;
			character.transform.localPosition = new Vector3(0.3f, 0.2f, 0f);
			character.HideCharacter();

			Vector3 hidden = character.transform.position;
			Assert.Equal(0.2f, hidden.y, 3);
			Camera camera = Game.Instance.cameraManager.mainCamera;
			Vector3 edge = camera.ScreenToWorldPoint(new Vector3(Screen.width, 0f, hidden.z - camera.transform.position.z));
			// x lands at 1.5 times the screen's right edge at the character's depth; for example,
			// an edge at world x 4 parks it at 6.
			Assert.Equal(edge.x * 1.5f, hidden.x, 2);
			Assert.True(OnScreen(hidden).x > Screen.width);
		}
	}
}

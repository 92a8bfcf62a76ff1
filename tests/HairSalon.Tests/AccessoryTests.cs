using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The accessory station: items dragged out of the boxes onto the hair, the body or off the character.
public class AccessoryTests
{
	/// <summary>
	/// Finds a box by object name; null when no box has that name.
	/// </summary>
	static ToolGUIAccessoryPlacer Box(string name)
	{
		foreach (ToolGUIAccessoryPlacer box in Object.FindObjectsOfType<ToolGUIAccessoryPlacer>())
		{
			if (box.name == name)
			{
				return box;
			}
		}
		return null;
	}

	// The item the box is offering.
	static Accessory InBox(ToolGUIAccessoryPlacer box)
	{
		foreach (Accessory accessory in Object.FindObjectsOfType<Accessory>())
		{
			if (accessory.insideBox && System.Array.IndexOf(box.accessoriesList, accessory.accessoryPrefab) >= 0)
			{
				return accessory;
			}
		}
		return null;
	}

	// Presses the box (or its grown item), lifts the finger straight up, moves it to (x, y) and lets go.
	static void DragOut(HostRun run, string box, float x, float y)
	{
		// Point throws when the name is not in the look listing, so a missing object fails the
		// test here.
		Vector2 p = run.Point(box);
		run.Run(HostRun.Format("touch 0 {0} {1}", p.x, p.y), "frames 2", HostRun.Format("move 0 {0} 250", p.x), "frames 3",
			HostRun.Format("move 0 {0} {1}", x, y), "frames 5", "release 0", "frames 2");
	}

	static Character Anton()
	{
		return Game.Instance.characterManager.characterInstance;
	}

	// The item, grabbed where it shows, attaches to a strand; the box offers it again until its copies are used.
	[Fact]
	public void ItemDroppedOnHairAttachesToAStrandAndTheBoxSpawnsTheNext()
	{
		using (HostRun run = HostRun.Salon(4))
		{
			ToolGUIAccessoryPlacer box = Box("PropsBoxIcon");
			Accessory clip = InBox(box);
			// The first drag grabs the grown item by its clone's name; later drags press the box
			// icon.
			DragOut(run, "HairClip(Clone)", 512, 330);

			Assert.Equal(new List<Accessory> { clip }, Anton().characterAccessories.accessories);
			Assert.NotNull(clip.hairObjectToFollow);
			Accessory next = InBox(box);
			Assert.NotSame(clip, next);
			Assert.Same(clip.accessoryPrefab, next.accessoryPrefab);

			// The count comes from the first list entry. The loop starts at 1 because one copy is
			// already placed, so with one copy it never runs.
			int copies = box.accessoriesList[0].itemsToSpawnWhilePlacing;
			for (int i = 1; i < copies; i++)
			{
				DragOut(run, "PropsBoxIcon", 512, 330);
			}
			Assert.Equal(copies, Anton().characterAccessories.accessoriesCount);
			// With every copy used, the box moves on to the second entry of its list.
			Assert.Same(box.accessoriesList[1], InBox(box).accessoryPrefab);
		}
	}

	// Once the cloth is worn the box offers another: after a second cloth is put on, not that one again.
	[Fact]
	public void ClothDroppedOnTheBodyChangesTheWornCloth()
	{
		using (HostRun run = HostRun.Salon(4))
		{
			ToolGUIAccessoryPlacer box = Box("ClothesBoxIcon");
			// The cast throws if the clothes box offers anything other than a ClothAccessory.
			ClothAccessory cloth = (ClothAccessory)InBox(box).accessoryPrefab;
			Vector2 body = run.Point("Body");
			DragOut(run, "ClothesBoxIcon", body.x, body.y);
			// The worn cloth and its meshes are checked only after these 40 frames.
			run.Frames(40);

			Assert.Same(cloth, Anton().characterClothes.GetCloth());
			// Exactly the mesh of the worn cloth's type must be active; every other mesh is off.
			foreach (ClothTypeToCharacterMeshData data in Anton().characterClothes.clothTypeToMeshDatas)
			{
				Assert.Equal(data.clothType == cloth.clothType, data.meshRenderer.gameObject.activeSelf);
			}

			ClothAccessory next = (ClothAccessory)InBox(box).accessoryPrefab;
			DragOut(run, "ClothesBoxIcon", body.x, body.y);
			run.Frames(40);
			Assert.Same(next, Anton().characterClothes.GetCloth());
			// The box must now offer a cloth other than the one just put on.
			Assert.NotSame(next, InBox(box).accessoryPrefab);
		}
	}

	[Fact]
	public void ItemDroppedOffTheCharacterFallsAndIsFreed()
	{
		using (HostRun run = HostRun.Salon(4))
		{
			ToolGUIAccessoryPlacer box = Box("PropsBoxIcon");
			Accessory clip = InBox(box);
			// (850, 500) is off the character, unlike (512, 330) on the hair and (450, 330) on the
			// body.
			DragOut(run, "PropsBoxIcon", 850, 500);

			Assert.Empty(Anton().characterAccessories.accessories);
			Assert.True(clip.falling);
			// A dropped item moves the box on to the next item of its list.
			Assert.Same(box.accessoriesList[1], InBox(box).accessoryPrefab);
			run.Frames(125);
			// Unity's == makes a destroyed object equal null; Assert.Null would still see the
			// object.
			Assert.True(clip == null);
		}
	}

	[Fact]
	public void ItemDroppedOnTheBodyAwayFromTheHairAttachesToTheBody()
	{
		using (HostRun run = HostRun.Salon(4))
		{
			Accessory clip = InBox(Box("PropsBoxIcon"));
			DragOut(run, "PropsBoxIcon", 450, 330);

			Assert.Equal(new List<Accessory> { clip }, Anton().characterAccessories.accessories);
			Assert.Null(clip.hairObjectToFollow);
			Assert.Same(Anton().characterAccessories.bodyCollider.transform, clip.transform.parent);
		}
	}

	[Fact]
	public void CutAboveAnAccessorysPointMakesItFallOff()
	{
		using (HostRun run = HostRun.Salon(4))
		{
			Accessory clip = InBox(Box("PropsBoxIcon"));
			DragOut(run, "PropsBoxIcon", 512, 330);
			Hair hair = clip.hairObjectToFollow;
			// The index must be above 0 so that pointIndex - 1 below is still a point.
			Assert.True(clip.pointIndex > 0);

			// Its own index keeps the accessory; only a cut one point lower drops it.
			hair.TryRemoveAccessoriesAboveIndex(clip.pointIndex);
			Assert.Contains(clip, Anton().characterAccessories.accessories);
			hair.TryRemoveAccessoriesAboveIndex(clip.pointIndex - 1);
			Assert.Empty(Anton().characterAccessories.accessories);
			Assert.DoesNotContain(clip, hair.accessories);
			Assert.True(clip.falling);
		}
	}

	// A cloth whose jiggle bone jiggles relative to the cloth and squashes and stretches keeps its size at rest in the box.
	[Fact]
	public void ClothJiggleBoneAtRestKeepsItsSize()
	{
		using (HostRun run = new HostRun("salon"))
		{
			// The settings go on the prefab; the bone checked is the one on the DraggableCloth in
			// the scene.
			JiggleBone bone = Game.Instance.clothManager.draggableClothPrefab.jiggleBone.GetComponent<JiggleBone>();
			bone.SquashAndStretch = true;
			bone.transformToJiggleLocalTo = Game.Instance.clothManager.draggableClothPrefab.transform;
			run.Frames(130);

			Vector3 scale = Object.FindObjectOfType<DraggableCloth>().jiggleBone.localScale;
			// At rest the scale stays within 10% of 1 on x and y.
			Assert.InRange(scale.x, 0.9f, 1.1f);
			Assert.InRange(scale.y, 0.9f, 1.1f);
		}
	}
}

/*
 * Builds the placeholder character prefab and its companion assets out of Art's helpers, and
 * prints a character's live state as text. Build lays out the hierarchy and fills the hair roots
 * through Roots. Through Event it registers every clip both as a reaction event and in the model's
 * legacy Animation. It then marks the object as a prefab and derives the first hair variation from
 * the strands' world positions. Variations reuses that prefab's hair variation, neutral animation
 * variation and voice and adds a second of each, so it needs a finished Build result. HairTypes,
 * HairCutOff and ParticleEffects do not depend on a character.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// The Character prefab (placeholder art) that CharacterManager and MainMenuCharacterLoader instantiate: head,
/// beard and moustache HairRoots of HairInfo strands, the HairRenderer, a hair variation with one entry per strand,
/// the animation clips under the names the code plays, voice, clothes and colliders. Also the menu's variation
/// object, the per-strand state printout and the hair pieces the salon and menu roots hold (hair types, cut-off
/// piece, particle effects). Call inside a scene build.
/// Layout (character at the origin): body collider around (0, 0.9, 0), head centre (0, 1.6, 0), head strands on an
/// arc of radius 0.38 around it, beard about (0, 1.3, -0.3), moustache just above it. The hair and the colliders
/// are not under the transforms the animation system distorts (eyes, face, headTranslation): the stand-in's
/// clips do not re-sample transforms, so those drift.
/// </summary>
public static class CharacterPrefab
{
	/// <summary>
	/// Strand counts per root group. Roots spaces strands by i / (count - 1), so each count must be
	/// at least two. Every hair variation holds 24 + 6 + 4 = 34 strands.
	/// </summary>
	private const int HeadStrands = 24;
	private const int BeardStrands = 6;
	private const int MoustacheStrands = 4;
	/// <summary>
	/// Radius of the arc of head strands around the head centre. The strands' z offset of -0.05 is
	/// scaled by it too, which gives -0.019.
	/// </summary>
	private const float HeadRadius = 0.38f;

	/// <summary>
	/// Skin tone of the head quad, also used as the root colour of every HairRoots, every HairInfo
	/// and every serialized hair colour.
	/// </summary>
	private static readonly Color32 Skin = new Color32(232, 184, 150, 255);

	/// <summary>
	/// Inputs for HairVariation: a length per location, a curl type and factor that only head
	/// strands take, root and tip colours (the beard colours also serve the moustache), whether
	/// beard and moustache start invisible, the cloth list and the polaroid colours.
	/// </summary>
	private class HairStyle
	{
		public float headLength, beardLength, moustacheLength;
		public HairTypeEnum hairType;
		public float hairTypeFactor;
		public Color headRoot, headTip, beardRoot, beardTip;
		public bool beardInvisible;
		public ClothAccessory[] cloth;
		public Color32 polaroidTop, polaroidBottom;
	}

	/// <summary>
	/// The result is a prefab asset for callers to instantiate, not a live object. The name
	/// prefixes every variation, voice and cloth asset made here.
	/// </summary>
	public static Character Build(string name)
	{
		GameObject go = new GameObject(name);
		Character character = go.AddComponent<Character>();

		GameObject model = Art.Child(go.transform, "Model", Vector3.zero);
		character.characterGameObject = model;
		Transform root = Art.Child(model.transform, "Root", Vector3.zero).transform;

		// The body box spans y 0.35 to 1.45 (centre 0.9, height 1.1). It is also the parent of the
		// cloth meshes made below.
		BoxCollider body = Art.Box(root, "Body", new Vector3(0f, 0.9f, 0f), new Vector3(0.9f, 1.1f, 0.4f));
		character.characterAccessories.bodyCollider = body;

		GameObject head = Art.Child(root, "Head", new Vector3(0f, 1.6f, 0f));
		Art.Renderer(head, Skin);
		// The head sphere, radius 0.42 around y 1.6, reaches down to 1.18 and so overlaps the top
		// of the body box.
		SphereCollider headCollider = head.AddComponent<SphereCollider>();
		headCollider.radius = 0.42f;
		character.headCollider = headCollider;

		Transform headTranslation = Art.Child(root, "HeadTranslation", new Vector3(0f, 1.6f, 0f)).transform;
		Transform face = Art.Child(headTranslation, "Face", new Vector3(0f, 0f, -0.35f)).transform;

		// Hair
		CharacterHairs hairs = character.characterHairs;
		hairs.hairCenter = Art.Child(head.transform, "HairCenter", Vector3.zero).transform;
		// One quad mesh and one material are shared by all 34 strand renderers. The HairRenderer
		// below gets a material of its own.
		Mesh strandMesh = Art.Quad("Strand");
		Material strandMaterial = Art.Material("Strand", Color.white);
		// Groups sit relative to the head centre, so with the character at the origin the beard is
		// at (0, 1.3, -0.3) and the moustache at (0, 1.4, -0.34). The first float is each group's
		// maxLength and the second is the strand width, applied as x scale.
		hairs.hairRoots = new HairRoots[] {
			Roots(head.transform, "HeadHair", HairLocationEnum.Head, Vector3.zero, 0.45f, 0.04f, HeadStrands, strandMesh, strandMaterial),
			Roots(head.transform, "Beard", HairLocationEnum.Beard, new Vector3(0f, -0.3f, -0.3f), 0.2f, 0.03f, BeardStrands, strandMesh, strandMaterial),
			Roots(head.transform, "Moustache", HairLocationEnum.Mustache, new Vector3(0f, -0.2f, -0.34f), 0.15f, 0.03f, MoustacheStrands, strandMesh, strandMaterial),
		};
		// The hair renderer hangs from the character root, not from the head.
		GameObject hairGO = Art.Child(go.transform, "Hair", Vector3.zero);
		SkinnedMeshRenderer hairMesh = hairGO.AddComponent<SkinnedMeshRenderer>();
		Material hairMaterial = Art.Material("Hair", Color.white);
		hairMesh.sharedMaterial = hairMaterial;
		HairRenderer hairRenderer = hairGO.AddComponent<HairRenderer>();
		hairRenderer.skinnedMesh = hairMesh;
		hairRenderer.material = hairMaterial;
		hairRenderer.hairShadowColor = new Color(0.2f, 0.1f, 0.05f, 1f);
		hairs.hairRenderer = hairRenderer;

		// Animation
		CharacterAnimationSystem animation = new CharacterAnimationSystem();
		animation.root = root;
		animation.headTranslation = headTranslation;
		animation.face = face;
		animation.leftEye = Art.Child(face, "LeftEye", new Vector3(-0.12f, 0.06f, 0f)).transform;
		animation.rightEye = Art.Child(face, "RightEye", new Vector3(0.12f, 0.06f, 0f)).transform;
		// These start empty rather than null. The events list must exist before the Event calls
		// below add to it.
		animation.toungeTransforms = new Transform[0];
		animation.animationEvents = new List<CharacterAnimationEvent>();
		List<AnimationClip> clips = new List<AnimationClip>();
		// Each call adds one reaction entry and puts the same clip in the list handed to the
		// model's Animation, so every reaction clip can be played by name. Enter gets two entries,
		// a plain one and one with a wave. Idle and loop reactions use WrapMode.Loop; start, end
		// and one-shot reactions use Once.
		Event(animation, clips, CharacterReactionType.IdleLoop, "boy1_idle_loop", 2f, WrapMode.Loop);
		Event(animation, clips, CharacterReactionType.IdleBreakup, "boy1_idle_breakup", 1.5f, WrapMode.Once);
		Event(animation, clips, CharacterReactionType.Enter, "boy1_enter", 1.2f, WrapMode.Once);
		Event(animation, clips, CharacterReactionType.Enter, "boy1_enter_wave", 1.8f, WrapMode.Once);
		Event(animation, clips, CharacterReactionType.CharacterSelect, "boy1_character_select", 1f, WrapMode.Once);
		Event(animation, clips, CharacterReactionType.StyleStart, "boy1_style_start", 1f, WrapMode.Once);
		Event(animation, clips, CharacterReactionType.ReactionSmallStart, "reaction_small_start", 0.4f, WrapMode.Once);
		Event(animation, clips, CharacterReactionType.ReactionSmallIdle, "reaction_small_idle", 1f, WrapMode.Loop);
		Event(animation, clips, CharacterReactionType.ReactionSmallEnd, "reaction_small_end", 0.4f, WrapMode.Once);
		Event(animation, clips, CharacterReactionType.ReactionBigStart, "reaction_big_start", 0.5f, WrapMode.Once);
		Event(animation, clips, CharacterReactionType.ReactionBigIdle, "reaction_big_idle", 1f, WrapMode.Loop);
		Event(animation, clips, CharacterReactionType.ReactionBigEnd, "reaction_big_end", 0.5f, WrapMode.Once);
		Event(animation, clips, CharacterReactionType.BlowdryLoop, "boy1_blowdry_loop", 1f, WrapMode.Loop);
		Event(animation, clips, CharacterReactionType.TowelLoop, "boy1_towel_loop", 1f, WrapMode.Loop);
		Event(animation, clips, CharacterReactionType.ShowerStart, "boy1_shower_start", 0.5f, WrapMode.Once);
		Event(animation, clips, CharacterReactionType.ShowerLoop, "boy1_shower_loop", 1f, WrapMode.Loop);
		Event(animation, clips, CharacterReactionType.BeardGrowingStart, "boy1_beard_growing_start", 0.5f, WrapMode.Once);
		Event(animation, clips, CharacterReactionType.BeardGrowingLoop, "boy1_beard_growing_loop", 1f, WrapMode.Loop);
		Event(animation, clips, CharacterReactionType.HairGrowingStart, "boy1_hair_growing_start", 0.5f, WrapMode.Once);
		Event(animation, clips, CharacterReactionType.HairGrowingLoop, "boy1_hair_growing_loop", 1f, WrapMode.Loop);
		Event(animation, clips, CharacterReactionType.FacesprayStart, "boy1_facespray_start", 0.5f, WrapMode.Once);
		Event(animation, clips, CharacterReactionType.FacesprayLoop, "boy1_facespray_loop", 1f, WrapMode.Loop);
		Event(animation, clips, CharacterReactionType.BeardClippingStart, "boy1_beard_clipping_start", 0.5f, WrapMode.Once);
		Event(animation, clips, CharacterReactionType.BeardClippingLoop, "boy1_beard_clipping_loop", 1f, WrapMode.Loop);
		Event(animation, clips, CharacterReactionType.BeardClippingEnd, "boy1_beard_clipping_end", 0.5f, WrapMode.Once);
		Event(animation, clips, CharacterReactionType.ReactionBeardClipping, "boy1_reaction_beard_clipping", 0.6f, WrapMode.Once);
		Event(animation, clips, CharacterReactionType.PropsPoseStart, "boy1_props_pose_start", 0.5f, WrapMode.Once);
		Event(animation, clips, CharacterReactionType.PropsPoseLoop, "boy1_props_pose_loop", 1f, WrapMode.Loop);
		Event(animation, clips, CharacterReactionType.PropsPoseEnd, "boy1_props_pose_end", 0.5f, WrapMode.Once);
		Event(animation, clips, CharacterReactionType.PropsPoseReaction, "boy1_props_pose_reaction", 0.6f, WrapMode.Once);
		animation.photoFaces = new CharacterPhotoFaces();
		// Three photo faces, each with a 0.3 s transition and a 1 s looping idle. Their clip names
		// count from 1 while the array counts from 0, and both clips join the Animation's list.
		animation.photoFaces.photoFaces = new CharacterPhotoFaceItem[3];
		for (int i = 0; i < 3; i++)
		{
			CharacterPhotoFaceItem item = new CharacterPhotoFaceItem();
			item.transitionToNext = Art.Clip("boy1_photo_face" + (i + 1) + "_transition", 0.3f, WrapMode.Once);
			item.idle = Art.Clip("boy1_photo_face" + (i + 1) + "_idle", 1f, WrapMode.Loop);
			clips.Add(item.transitionToNext);
			clips.Add(item.idle);
			animation.photoFaces.photoFaces[i] = item;
		}
		// The happy variation's idle (Variations) must be in the component too.
		clips.Add(HappyIdle());
		// The Animation sits on the model, which is characterGameObject, so State and
		// AnimationVariation find it there. Art.Animation turns playAutomatically off, so nothing
		// plays until code asks.
		Art.Animation(model, clips.ToArray());
		character.characterAnimation = animation;
		// A null prefab argument gives the prefab's own variation no replacers.
		character.animationVariation = AnimationVariation(name + "Neutral", CharacterEmotionType.Neutral, null);
		// The voice asset is named name + "Voice", while its sounds take the bare name as prefix,
		// such as <name>_Enter.
		character.voiceVariation = Voice(name + "Voice", name);

		// Clothes: one body mesh per ClothType, the Default one shown
		character.characterClothes = new CharacterClothes();
		// Enum.GetValues returns values sorted by their underlying number, so only the mesh of the
		// lowest ClothType value starts active. Each cloth type gets its own grey quad under the
		// body collider.
		Array clothTypes = Enum.GetValues(typeof(ClothType));
		character.characterClothes.clothTypeToMeshDatas = new ClothTypeToCharacterMeshData[clothTypes.Length];
		for (int i = 0; i < clothTypes.Length; i++)
		{
			ClothTypeToCharacterMeshData data = new ClothTypeToCharacterMeshData();
			data.clothType = (ClothType)clothTypes.GetValue(i);
			GameObject clothGO = Art.Child(body.transform, "Clothes" + data.clothType, Vector3.zero);
			data.meshRenderer = clothGO.AddComponent<SkinnedMeshRenderer>();
			data.meshRenderer.sharedMesh = Art.Quad(clothGO.name);
			data.meshRenderer.sharedMaterial = Art.Material(clothGO.name, Color.grey);
			clothGO.SetActive(i == 0);
			character.characterClothes.clothTypeToMeshDatas[i] = data;
		}

		// From here on the character is an asset used only through Instantiate. HairVariation
		// below still reads its strands' world transforms, which match the prefab's own layout
		// because the root was created at the origin with no rotation.
		Art.Prefab(character);

		// Brown, straight style. hairTypeFactor stays at its default of 0.
		HairStyle style = new HairStyle();
		style.headLength = 0.45f;
		style.beardLength = 0.18f;
		style.moustacheLength = 0.12f;
		style.hairType = HairTypeEnum.Straight;
		style.headRoot = new Color32(90, 55, 30, 255);
		style.headTip = new Color32(140, 95, 55, 255);
		style.beardRoot = new Color32(70, 42, 24, 255);
		style.beardTip = new Color32(110, 72, 40, 255);
		// The brown variation wears two cloths: a shirt and a ClothType.Default top.
		style.cloth = new ClothAccessory[] { Cloth(name + "BlueShirt", ClothType.Shirt, new Color32(40, 80, 200, 255)), Cloth(name + "GreyTop", ClothType.Default, new Color32(120, 120, 120, 255)) };
		style.polaroidTop = new Color32(255, 20, 147, 255);
		style.polaroidBottom = new Color32(255, 140, 200, 255);
		character.hairVariation = HairVariation(character, name + "Brown", style);
		return character;
	}

	/// <summary>The menu card's variations of a prefab: two hair variations, a neutral and a happy animation, voices for both.</summary>
	public static CharacterVariationObject Variations(Character prefab, string name)
	{
		// Blond is shorter and wavy, with a factor of 0.6. beardInvisible makes HairVariation set
		// isInvisible on every beard and moustache strand.
		HairStyle blond = new HairStyle();
		blond.headLength = 0.3f;
		blond.beardLength = 0.15f;
		blond.moustacheLength = 0.1f;
		blond.hairType = HairTypeEnum.Wavy;
		blond.hairTypeFactor = 0.6f;
		blond.headRoot = new Color32(200, 170, 90, 255);
		blond.headTip = new Color32(240, 215, 140, 255);
		blond.beardRoot = new Color32(190, 160, 85, 255);
		blond.beardTip = new Color32(225, 200, 120, 255);
		blond.beardInvisible = true;
		blond.cloth = new ClothAccessory[] { Cloth(name + "RedShirt", ClothType.Shirt, new Color32(200, 40, 40, 255)) };
		blond.polaroidTop = new Color32(30, 144, 255, 255);
		blond.polaroidBottom = new Color32(140, 200, 255, 255);

		CharacterVariationObject variations = ScriptableObject.CreateInstance<CharacterVariationObject>();
		variations.name = name + "Variations";
		variations.characterPrefab = prefab;
		CharacterVariations v = new CharacterVariations();
		// Index 0 of the hair and animation arrays is the prefab's own variation, so the menu's
		// first entries match a freshly built character.
		v.hairVariations = new SerializedCharacter[] { prefab.hairVariation, HairVariation(prefab, name + "Blond", blond) };
		// The happy variation looks up the happy idle clip in this prefab's Animation, so the
		// prefab must come from Build.
		v.animationVariations = new CharacterAnimationVariation[] { prefab.animationVariation, AnimationVariation(name + "Happy", CharacterEmotionType.Happy, prefab) };
		v.voiceVariations = new CharacterVoiceVariations();
		// Neutral gets two voices, the prefab's own and a calm one; Happy gets one.
		v.voiceVariations.voiceSets = new CharacterVoiceVariations.VoiceSet[] {
			VoiceSet(CharacterEmotionType.Neutral, prefab.voiceVariation, Voice(name + "VoiceCalm", name + "Calm")),
			VoiceSet(CharacterEmotionType.Happy, Voice(name + "VoiceHappy", name + "Happy")),
		};
		variations.characterVariations = v;
		return variations;
	}

	/// <summary>The character's animation, cloth, position, accessories and one line per strand (in the hairs[] order; `end` is
	/// the strand's last control point in its own space).</summary>
	public static void State(Character character, TextWriter w)
	{
		// Only layer-0 states that are playing are listed, comma-joined in the Animation's
		// enumeration order; an empty list prints "none".
		Animation animation = character.characterGameObject.GetComponent<Animation>();
		List<string> playing = new List<string>();
		foreach (AnimationState state in animation)
		{
			if (state.layer == 0 && animation.IsPlaying(state.name))
			{
				playing.Add(state.name);
			}
		}
		ClothAccessory cloth = character.characterClothes.GetCloth();
		// Numbers use the invariant culture, so output is the same under any locale: a position of
		// 1.5 prints as 1.50, never 1,50.
		w.WriteLine("character " + character.name + " anim " + (playing.Count > 0 ? string.Join(",", playing) : "none")
			+ " loop " + character.characterAnimation.currentLoopType + " cloth " + (cloth != null ? cloth.name : "none")
			+ string.Format(CultureInfo.InvariantCulture, " at {0:0.00} {1:0.00} {2:0.00}", character.transform.position.x, character.transform.position.y, character.transform.position.z));
		w.WriteLine("variation hair " + (character.hairVariation != null ? character.hairVariation.name : "none") + " animation "
			+ (character.animationVariation != null ? character.animationVariation.name : "none") + " voice " + (character.voiceVariation != null ? character.voiceVariation.name : "none"));

		Hair[] hairs = character.characterHairs.hairs;
		List<Accessory> accessories = character.characterAccessories.accessories;
		// A null accessories list prints no accessory lines. An accessory that follows a strand
		// prints that strand's index in hairs (Array.IndexOf gives -1 if it is absent) and its
		// point index. Any other accessory prints "body".
		for (int i = 0; accessories != null && i < accessories.Count; i++)
		{
			Accessory accessory = accessories[i];
			w.WriteLine("accessory " + accessory.name + (accessory.hairObjectToFollow != null
				? " strand " + Array.IndexOf(hairs, accessory.hairObjectToFollow) + " point " + accessory.pointIndex : " body"));
		}

		for (int i = 0; hairs != null && i < hairs.Length; i++)
		{
			Hair h = hairs[i];
			CustomLineRenderer line = h.customLineRenderer;
			// Colours are stored two per point starting at indexOffset, so the root colour is at
			// indexOffset and the tip's first entry at indexOffset + (vertexCount - 1) * 2. With
			// offset 40 and 10 vertices, that is 40 and 58. A null colour array prints "-" for
			// both.
			Color32[] colors = line.hairRenderer.colors;
			// Every attached particle whose type is not Shampoo is counted as foam.
			int shampoo = 0, foam = 0;
			foreach (HairAttachedParticle particle in h.attachedParticles)
			{
				if (particle.type == HairAttachedParticleType.Shampoo)
				{
					shampoo++;
				}
				else
				{
					foam++;
				}
			}
			// The kind checks beard before moustache, and anything else is head. shaveFactor
			// prints only for shaved strands, otherwise "no". The end values are x and y of point
			// hairPointsCount - 1.
			w.WriteLine(string.Format(CultureInfo.InvariantCulture,
				"strand {0} {1} {2} {3:0.00} len {4:0.000} root {5} tip {6} wet {7:0.00} shampoo {8} foam {9} shaved {10} invisible {11} end {12:0.000} {13:0.000}",
				i, h.isBeard ? "beard" : h.isMustache ? "moustache" : "head", h.hairType, h.hairTypeFactor, h.length,
				colors != null ? Hex(colors[line.indexOffset]) : "-", colors != null ? Hex(colors[line.indexOffset + (line.vertexCount - 1) * 2]) : "-",
				h.wetFactor, shampoo, foam, h.isShaved ? h.shaveFactor.ToString("0.00", CultureInfo.InvariantCulture) : "no", line.isInvisible ? "yes" : "no",
				h.p[h.hairPointsCount - 1].x, h.p[h.hairPointsCount - 1].y));
		}
	}

	/// <summary>HairTypeManager.hairTypes: one HairType per HairTypeEnum value (a prefab asset each).</summary>
	public static HairType[] HairTypes()
	{
		// Each HairType is marked as a prefab asset, and the array follows Enum.GetValues order.
		Array values = Enum.GetValues(typeof(HairTypeEnum));
		HairType[] types = new HairType[values.Length];
		for (int i = 0; i < values.Length; i++)
		{
			HairTypeEnum value = (HairTypeEnum)values.GetValue(i);
			HairType type = Art.Prefab(new GameObject("HairType" + value).AddComponent<HairType>());
			type.hairType = value;
			type.hairCutEffectType = EffectType.HairCut;
			type.hairFallOffCurve = Art.Linear();
			// Afro and braid pop in and out (a width bump over 0.3 s)
			type.popTransition = value == HairTypeEnum.Afro || value == HairTypeEnum.Braid;
			// Both pop curves are set on every type, though popTransition is true only for Afro
			// and Braid. popOut dips to -0.5 at 0.1 s and is back at 0 by 0.2 s.
			type.popInCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.15f, 1f), new Keyframe(0.3f, 0f));
			type.popOutCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.1f, -0.5f), new Keyframe(0.2f, 0f));
			// Width multiplier and absolute width limits, x short hair, y long hair
			float m = value == HairTypeEnum.Afro ? 2.5f : value == HairTypeEnum.Curly ? 1.5f : value == HairTypeEnum.Wavy ? 1.3f : value == HairTypeEnum.Braid ? 0.9f : 1f;
			// m is 2.5 for Afro, 1.5 for Curly, 1.3 for Wavy, 0.9 for Braid and 1 for the rest.
			// For Afro that gives a multiplier of (2.5, 3.0), a minimum of (0.05, 0.075) and a
			// maximum of (0.2, 0.25). The beard and moustache limits are the same for every type.
			type.headHairWidthMultiplier = new Vector2(m, m * 1.2f);
			type.headHairWidthMin = new Vector2(0.02f * m, 0.03f * m);
			type.headHairWidthMax = new Vector2(0.08f * m, 0.1f * m);
			type.beardMoustacheWidthMultiplier = new Vector2(1f, 1.2f);
			type.beardMoustacheWidthMin = new Vector2(0.01f, 0.02f);
			type.beardMoustacheWidthMax = new Vector2(0.06f, 0.08f);
			types[i] = type;
		}
		return types;
	}

	/// <summary>HairTypeManager.hairCutOffPrefab: a HairCutoff with its renderer and an empty MeshFilter.</summary>
	public static HairCutoff HairCutOff()
	{
		// The cutoff's MeshFilter starts with no mesh. Its renderer gets a white material of its
		// own.
		GameObject go = new GameObject("HairCutoff");
		HairCutoff cutoff = go.AddComponent<HairCutoff>();
		cutoff.meshFilter = go.AddComponent<MeshFilter>();
		cutoff.rend = go.AddComponent<MeshRenderer>();
		cutoff.rend.sharedMaterial = Art.Material("HairCutoff", Color.white);
		return Art.Prefab(cutoff);
	}

	/// <summary>ParticleEffectsManager.particleFx in EffectType order, each with a ParticleSystem prefab.</summary>
	public static ParticleFx[] ParticleEffects()
	{
		// An entry's index equals its value's position in Enum.GetValues, so index and effectType
		// agree. Each entry has its own ParticleSystem prefab with a start size of 0.1. PoofSmoke
		// pools two instances and every other type one.
		Array values = Enum.GetValues(typeof(EffectType));
		ParticleFx[] effects = new ParticleFx[values.Length];
		for (int i = 0; i < values.Length; i++)
		{
			EffectType type = (EffectType)values.GetValue(i);
			ParticleSystem prefab = Art.Prefab(new GameObject(type + "Particles").AddComponent<ParticleSystem>());
			prefab.startSize = 0.1f;
			effects[i] = new ParticleFx();
			effects[i].effectType = type;
			effects[i].prefab = prefab.gameObject;
			effects[i].poolAmount = type == EffectType.PoofSmoke ? 2 : 1;
		}
		return effects;
	}

	/// <summary>
	/// Creates a HairRoots under the head with count strand objects under it. Each strand is a
	/// shared quad scaled to the width, carrying a HairInfo, and the HairInfos are stored left to
	/// right in local x.
	/// </summary>
	private static HairRoots Roots(Transform head, string name, HairLocationEnum location, Vector3 localPosition, float maxLength, float width, int count, Mesh mesh, Material material)
	{
		HairRoots roots = Art.Child<HairRoots>(head, name, localPosition);
		roots.hairLocation = location;
		roots.rootColor = Skin;
		roots.maxLength = maxLength;
		roots.rootAmount = count;
		roots.hairRoots = new HairInfo[count];
		for (int i = 0; i < count; i++)
		{
			Vector3 position;
			float angle; // direction of the strand's local +y, degrees clockwise from up
			if (location == HairLocationEnum.Head)
			{
				// Head strands fan over 170 degrees, from -85 at i = 0 to 85 at the last, a step
				// of 170/23 ≈ 7.39 degrees. Angle 0 puts a strand at (0, 0.38, -0.019) pointing
				// up; 90 would put it on the right pointing right.
				angle = -85f + 170f * i / (count - 1);
				position = new Vector3(Mathf.Sin(angle * Mathf.Deg2Rad), Mathf.Cos(angle * Mathf.Deg2Rad), -0.05f) * HeadRadius;
			}
			else if (location == HairLocationEnum.Beard)
			{
				// Beard roots run from x -0.15 to 0.15 in steps of 0.06 and point mostly down. x
				// -0.15 gives 195 degrees (down, slightly left) and x 0.15 gives 165 (down,
				// slightly right), so the outer strands lean outward.
				position = new Vector3(-0.15f + 0.3f * i / (count - 1), 0f, 0f);
				angle = 180f - position.x * 100f;
			}
			else
			{
				// With four strands, x is -0.075, -0.025, 0.025 and 0.075. The left half points at
				// -115 degrees (down-left) and the right half at 115 (down-right).
				position = new Vector3(-0.075f + 0.15f * i / (count - 1), 0f, 0f);
				angle = position.x < 0f ? -115f : 115f;
			}
			GameObject strand = Art.Child(roots.transform, name + "Root" + i, position);
			// Rotating by -angle about z turns the quad's +y clockwise to the angle, since a
			// positive Euler z turns counterclockwise. The x scale sets the strand width, for
			// example 0.04 for head strands.
			strand.transform.localRotation = Quaternion.Euler(0f, 0f, -angle);
			strand.transform.localScale = new Vector3(width, 1f, 1f);
			strand.AddComponent<MeshFilter>().sharedMesh = mesh;
			MeshRenderer renderer = strand.AddComponent<MeshRenderer>();
			renderer.sharedMaterial = material;
			// Every root gets a hairVariance of 20 and a white-to-white gradient. The variations'
			// colours come from HairVariation instead.
			HairInfo info = strand.AddComponent<HairInfo>();
			info.hairLocation = location;
			info.rootColor = Skin;
			info.rootToTipGradient = Art.Gradient(Color.white, Color.white);
			info.hairVariance = 20;
			info.thisGameObject = strand;
			info.thisRenderer = renderer;
			roots.hairRoots[i] = info;
		}
		return roots;
	}

	// One SerializedHairStrand per strand, in the order CharacterHairs.SetupHair sorts them (world x, beard last).
	private static SerializedCharacter HairVariation(Character prefab, string name, HairStyle style)
	{
		// Flattens the groups in head, beard, moustache order before sorting them by SortKey.
		// List.Sort is not stable, so strands with equal keys keep no set order.
		List<HairInfo> strands = new List<HairInfo>();
		foreach (HairRoots roots in prefab.characterHairs.hairRoots)
		{
			strands.AddRange(roots.hairRoots);
		}
		strands.Sort((a, b) => SortKey(a).CompareTo(SortKey(b)));

		// meshColors holds two entries per point for pointsPerHair points. pointPositions holds
		// four points whatever that count is.
		int pointsPerHair = SharedGameState.numberOfPointsPerHair;
		SerializedCharacter variation = ScriptableObject.CreateInstance<SerializedCharacter>();
		variation.name = name;
		variation.hairs = new SerializedHairStrand[strands.Count];
		for (int i = 0; i < strands.Count; i++)
		{
			HairInfo info = strands[i];
			bool head = info.hairLocation == HairLocationEnum.Head;
			// SerializedHairStrand has no parameterless constructor: made as Unity's deserializer makes it
			SerializedHairStrand strand = (SerializedHairStrand)RuntimeHelpers.GetUninitializedObject(typeof(SerializedHairStrand));
			// Moustache strands take moustacheLength but use the beard colours and beardInvisible.
			// Only head strands take the style's hair type and factor.
			strand.length = head ? style.headLength : info.hairLocation == HairLocationEnum.Beard ? style.beardLength : style.moustacheLength;
			strand.hairType = head ? style.hairType : HairTypeEnum.Straight;
			strand.prevHairType = HairTypeEnum.Straight;
			strand.hairTypeFactor = head ? style.hairTypeFactor : 0f;
			strand.isInvisible = !head && style.beardInvisible;

			// Four points a quarter of the length apart, drooping toward the world's down
			Vector2 down = Quaternion.Inverse(info.transform.rotation) * Vector3.down;
			Vector2 up = Vector2.up;
			// Point 0 stays at the root (zero). Point 1 goes straight along +y. Point 2 bends with
			// 0.6 of down added, and point 3 with twice down. Each step is one segment long, so a
			// 0.45 head strand has 0.1125 segments and a 0.18 beard strand 0.045.
			float segment = 0.25f * strand.length;
			strand.pointPositions = new Vector2[4];
			strand.pointPositions[1] = up * segment;
			strand.pointPositions[2] = strand.pointPositions[1] + (up + down * 0.6f).normalized * segment;
			strand.pointPositions[3] = strand.pointPositions[2] + (up + down * 2f).normalized * segment;

			Color root = head ? style.headRoot : style.beardRoot;
			Color tip = head ? style.headTip : style.beardTip;
			strand.hairColor = new HairColor();
			strand.hairColor.rootColor = Skin;
			strand.hairColor.rootToTipGradient = Art.Gradient(root, tip);
			strand.hairColor.meshColors = new Color32[pointsPerHair * 2];
			// Entries j*2 and j*2+1 share one colour, lerped from root at point 0 to tip at the
			// last point. With five points, point 2 gets the midway colour.
			for (int j = 0; j < pointsPerHair; j++)
			{
				strand.hairColor.meshColors[j * 2] = strand.hairColor.meshColors[j * 2 + 1] = Color.Lerp(root, tip, j / (pointsPerHair - 1f));
			}
			variation.hairs[i] = strand;
		}
		variation.cloth = style.cloth;
		variation.polaroidColorTop = style.polaroidTop;
		variation.polaroidColorBottom = style.polaroidBottom;
		return variation;
	}

	private static float SortKey(HairInfo info)
	{
		// Beard adds 300 and inner hair subtracts 300. The order is inner hair first, then head
		// and moustache together by world x, then beard. A beard root at x 0.1 scores 300.1, after
		// every head strand, since those span about ±0.38.
		return info.transform.position.x + (info.isInnerHair ? -300f : info.hairLocation == HairLocationEnum.Beard ? 300f : 0f);
	}

	private static void Event(CharacterAnimationSystem animation, List<AnimationClip> clips, CharacterReactionType type, string clipName, float length, WrapMode wrapMode)
	{
		// Adds the entry to the event list and its clip to the Animation's list, which keeps the
		// two in step.
		CharacterAnimationEvent animationEvent = new CharacterAnimationEvent();
		animationEvent.reactionType = type;
		animationEvent.animationClip = Art.Clip(clipName, length, wrapMode);
		animation.animationEvents.Add(animationEvent);
		clips.Add(animationEvent.animationClip);
	}

	// The happy variation replaces the idle loop with this clip (found by name in the prefab's Animation).
	private static AnimationClip HappyIdle()
	{
		// This name must match the GetClip lookup in AnimationVariation; otherwise that lookup
		// finds no clip.
		return Art.Clip("boy1_idle_happy_loop", 2f, WrapMode.Loop);
	}

	private static CharacterAnimationVariation AnimationVariation(string name, CharacterEmotionType emotion, Character prefab)
	{
		CharacterAnimationVariation variation = ScriptableObject.CreateInstance<CharacterAnimationVariation>();
		variation.name = name;
		variation.characterEmotionType = emotion;
		variation.animationReplacers = new CharacterAnimationReplacer[0];
		// With a prefab, the single replacer swaps IdleLoop for the prefab's happy idle clip.
		if (prefab != null)
		{
			CharacterAnimationReplacer replacer = new CharacterAnimationReplacer();
			replacer.reactionToReplace = CharacterReactionType.IdleLoop;
			replacer.animationClip = new List<AnimationClip> { prefab.characterGameObject.GetComponent<Animation>().GetClip("boy1_idle_happy_loop") };
			variation.animationReplacers = new CharacterAnimationReplacer[] { replacer };
		}
		return variation;
	}

	private static CharacterVoice Voice(string name, string sounds)
	{
		CharacterVoice voice = ScriptableObject.CreateInstance<CharacterVoice>();
		voice.name = name;
		// Six reactions get a voice effect, each a 0.4 s sound named <sounds>_<reaction>. Other
		// reactions have no audio event.
		CharacterReactionType[] reactions = { CharacterReactionType.Enter, CharacterReactionType.CharacterSelect, CharacterReactionType.ReactionSmallStart,
			CharacterReactionType.ReactionBigStart, CharacterReactionType.ReactionBeardClipping, CharacterReactionType.PropsPoseReaction };
		voice.audioEvents = new CharacterVoice.AudioEvent[reactions.Length];
		for (int i = 0; i < reactions.Length; i++)
		{
			voice.audioEvents[i] = new CharacterVoice.AudioEvent();
			voice.audioEvents[i].reactionType = reactions[i];
			voice.audioEvents[i].audio = Art.Effect(sounds + "_" + reactions[i]);
		}

		CharacterTimedSoundEffects entry = ScriptableObject.CreateInstance<CharacterTimedSoundEffects>();
		entry.name = name + "Entry";
		// Entry sounds begin after 1 s: footsteps at 0, 0.3 and 0.6 and a sit at 1.0. They are
		// panned from -0.5 to 0 over 1 s at a constant volume of 1.
		entry.startDelay = 1f;
		entry.stereoPan = Art.Linear(-0.5f, 0f);
		entry.volume = Art.Linear(1f, 1f);
		entry.soundEffects = new TimedSoundEffect[] {
			Timed(0f, TimedSoundEffectType.Footstep), Timed(0.3f, TimedSoundEffectType.Footstep),
			Timed(0.6f, TimedSoundEffectType.Footstep), Timed(1f, TimedSoundEffectType.Sit),
		};
		voice.entrySoundEffects = entry;

		voice.photoPoseVoices = ScriptableObject.CreateInstance<CharacterPhotoPoseVoices>();
		voice.photoPoseVoices.name = name + "PhotoPoses";
		// poseIndex counts from 1 to 3, like the numbering of the photo face clips.
		voice.photoPoseVoices.voices = new PhotoPoseVoice[3];
		for (int i = 0; i < 3; i++)
		{
			voice.photoPoseVoices.voices[i] = new PhotoPoseVoice();
			voice.photoPoseVoices.voices[i].poseIndex = i + 1;
			voice.photoPoseVoices.voices[i].voice = Art.Effect(sounds + "_photo" + (i + 1));
		}
		return voice;
	}

	private static TimedSoundEffect Timed(float time, TimedSoundEffectType type)
	{
		TimedSoundEffect effect = new TimedSoundEffect();
		effect.triggerTime = time;
		effect.soundEffectType = type;
		return effect;
	}

	private static CharacterVoiceVariations.VoiceSet VoiceSet(CharacterEmotionType emotion, params CharacterVoice[] voices)
	{
		// params lets the neutral set take two voices and the happy set one.
		CharacterVoiceVariations.VoiceSet set = new CharacterVoiceVariations.VoiceSet();
		set.emotionType = emotion;
		set.voices = voices;
		return set;
	}

	// A cloth prefab a hair variation wears (SerializedCharacter.cloth).
	private static ClothAccessory Cloth(string name, ClothType type, Color32 color)
	{
		// The cloth gets a coloured quad renderer with its own material, a separate clothMaterial
		// of the same colour and a 0.4 by 0.4 by 0.05 collider. It ends up as a prefab asset.
		GameObject go = new GameObject(name);
		Art.Renderer(go, color);
		ClothAccessory cloth = go.AddComponent<ClothAccessory>();
		cloth.accessoryType = AccessoryType.Clothing;
		cloth.accessorySoundType = AccessoryType.Clothing;
		cloth.clothType = type;
		cloth.clothMaterial = Art.Material(name, color);
		BoxCollider collider = go.AddComponent<BoxCollider>();
		collider.size = new Vector3(0.4f, 0.4f, 0.05f);
		cloth.collider = collider;
		return Art.Prefab(cloth);
	}

	private static string Hex(Color32 c)
	{
		// Writes red, green and blue as two uppercase hex digits each and drops alpha, so (90, 55,
		// 30) gives #5A371E.
		return string.Format("#{0:X2}{1:X2}{2:X2}", c.r, c.g, c.b);
	}
}

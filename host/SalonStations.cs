/*
 * Builds the salon's tools and six stations as placeholder scene objects, wires them into the
 * Game's tool and station managers, and can print their live state as text. Build has to run
 * first. It caches the ToolGUI layer, the shared icon clips and the trail prefab in static fields
 * that the tool and icon helpers read, fills toolManager.tools, and then creates the stations in
 * StationType order. Each tool comes from AddTool and is then adjusted by the Trail, Smart and
 * HairTypeTool helpers. Each station comes from NewStation plus Icon, which pairs a ToolType with
 * a tappable quad. State reads the same objects back, some through private fields by reflection,
 * and writes one line per item using invariant-culture numbers.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The salon's tools (one per ToolType, children of "Tools" under the Game object) and its six stations
/// with their tool icons, placeholder art only. Stations sit on the strip at z = -3.5, station i at x = -2*i;
/// icons are children at local y 0 with a BoxCollider on the "ToolGUI" layer, named as `look` prints them.
/// </summary>
public static class SalonStations
{
	/// <summary>
	/// Local z given to every station under the Stations root, so with that root at the origin each
	/// station's collider lies in this plane.
	/// </summary>
	const float StripZ = -3.5f;
	/// <summary>
	/// Icons sit this far toward the camera from their station's collider. Items that must show in
	/// front of icons use twice this value, and shadows use half of it so they stay behind the
	/// icon.
	/// </summary>
	const float IconZ = -0.05f;
	/// <summary>
	/// Camera position used for the station at x = 0. Shower shifts it by a station's x to find the
	/// view the washing station is seen from.
	/// </summary>
	static readonly Vector3 CameraHome = new Vector3(0f, 1.5f, -5f);

	/// <summary>
	/// Set by Build and read by Icon, Shower and Trail. Calling those helpers before Build leaves
	/// the layer at 0 and the clips and trail prefab null.
	/// </summary>
	static int _layer;
	static AnimationClip _activate, _idleUse, _deactivate;
	static TrailRenderer _trailPrefab;

	public static void Build(Game game)
	{
		_layer = LayerMask.NameToLayer("ToolGUI");
		// ClampForever holds the last pose of activate while an icon stays selected, idleUse
		// repeats, and deactivate keeps the clip's default wrap.
		_activate = Art.Clip("activate", 0.3f, WrapMode.ClampForever);
		_idleUse = Art.Clip("idleUse", 1f, WrapMode.Loop);
		_deactivate = Art.Clip("deactivate", 0.3f);
		_trailPrefab = Art.Prefab(Art.Child<TrailRenderer>(null, "ToolTrail", Vector3.zero));
		_trailPrefab.sharedMaterial = Art.Material("ToolTrail", Color.white);

		// Existing managers are kept and only missing ones are created, but their tools and
		// stations arrays are replaced on every call.
		if (game.toolManager == null)
		{
			game.toolManager = new ToolManager();
		}
		if (game.stationManager == null)
		{
			game.stationManager = new StationManager();
		}
		// Tools are built before the stations because Cutting reuses the braider's activeBraidType
		// object.
		game.toolManager.tools = BuildTools(Art.Child(game.transform, "Tools", Vector3.zero).transform);

		Transform stations = Art.Child(null, "Stations", Vector3.zero).transform;
		// The cast holds because BuildTools registers a ToolBraider under ToolType.Braider.
		ToolBraider braider = (ToolBraider)game.toolManager.ToolTypeToTool(ToolType.Braider);
		// The order follows the StationType values, which also place each station at x = -2 times
		// its value in NewStation.
		game.stationManager.stations = new Station[] {
			Cutting(stations, braider), Washing(stations), Colouring(stations), Beard(stations), Accessories(stations), Photo(stations)
		};
	}

	// ---- Tools ----

	static Tool[] BuildTools(Transform parent)
	{
		List<Tool> tools = new List<Tool>();
		// Flags for tools that may act on both scalp and vellus hair, combined so either kind can
		// be affected.
		HairLocationType both = HairLocationType.Scalp | HairLocationType.Vellus;

		tools.Add(AddTool<ToolEmpty>(parent, ToolType.None, HairLocationType.None, false));
		tools.Add(Trail(AddTool<ToolComb>(parent, ToolType.Comb, HairLocationType.Scalp, false)));
		tools.Add(Trail(AddTool<ToolBrush>(parent, ToolType.Brush, HairLocationType.Scalp, false)));
		tools.Add(Trail(AddTool<ToolBeardBrush>(parent, ToolType.BeardBrush, HairLocationType.Vellus, false)));
		// scissors, trimmer and razor serve the cutting and beard stations: the hair touched first decides
		tools.Add(Smart(Trail(AddTool<ToolCut>(parent, ToolType.Cut, both, false))));
		tools.Add(Smart(Trail(AddTool<ToolTrimmer>(parent, ToolType.Trimmer, both, false))));
		tools.Add(Smart(Trail(AddTool<ToolRazor>(parent, ToolType.Razor, both, false))));
		// The head razor reuses ToolRazor under another ToolType, limited to scalp hair and
		// without smart hair choice.
		tools.Add(Trail(AddTool<ToolRazor>(parent, ToolType.ToolRazorHead, HairLocationType.Scalp, false)));

		// The last argument marks a looping tool: AddTool keeps its loop sound and clears the
		// one-shot action sound.
		ToolBlowdryier blowdryier = AddTool<ToolBlowdryier>(parent, ToolType.Blowdryier, HairLocationType.None, true);
		blowdryier.blowDryierBigParticlesPrefab = Particles("BlowdryierBigParticles");
		blowdryier.blowDryierSmallParticlesPrefab = Particles("BlowdryierSmallParticles");
		tools.Add(blowdryier);

		// One steam prefab is shared by all four hair-type tools, because each Particles call
		// creates a new object.
		ParticleSystem steam = Particles("HairTypeParticles");
		tools.Add(HairTypeTool(AddTool<ToolCurl>(parent, ToolType.Curl, HairLocationType.None, true), HairTypeEnum.Curly, steam));
		tools.Add(HairTypeTool(AddTool<ToolStraighten>(parent, ToolType.Straighten, HairLocationType.None, true), HairTypeEnum.Straight, steam));
		tools.Add(HairTypeTool(AddTool<ToolFrizz>(parent, ToolType.Frizz, HairLocationType.None, true), HairTypeEnum.Wavy, steam));
		tools.Add(HairTypeTool(AddTool<ToolAfro>(parent, ToolType.Afro, HairLocationType.None, true), HairTypeEnum.Afro, steam));
		tools.Add(AddTool<ToolBand>(parent, ToolType.Band, HairLocationType.None, false));

		// The braider gets no loop particles. Its first braid type is the Small config, and the
		// BraidSmallIcon in Cutting points at this same instance.
		ToolBraider braider = HairTypeTool(AddTool<ToolBraider>(parent, ToolType.Braider, HairLocationType.None, true), HairTypeEnum.Braid, null);
		braider.activeBraidType = BraidType(ToolBraider.BraidSizeType.Small);
		tools.Add(braider);

		tools.Add(AddTool<ToolShampoo>(parent, ToolType.Shampoo, HairLocationType.None, false));

		ToolShavingFoam foam = AddTool<ToolShavingFoam>(parent, ToolType.ShavingFoam, HairLocationType.None, false);
		// Every setting of the foam descriptor is assigned here on a new instance, so nothing from
		// a default descriptor carries over.
		foam.particleDescriptor = new HairAttachedParticleDescriptor();
		foam.particleDescriptor.particleType = HairAttachedParticleType.ShavingFoam;
		foam.particleDescriptor.totalSpritesInTexture = 16;
		foam.particleDescriptor.spriteStart = 4;
		foam.particleDescriptor.spriteCount = 4;
		tools.Add(foam);

		ToolShower shower = AddTool<ToolShower>(parent, ToolType.Shower, HairLocationType.None, true);
		shower.showerHandleAccelerationCurve = Art.Linear(4f, 30f, 0.5f);
		tools.Add(shower);
		tools.Add(AddTool<ToolTowel>(parent, ToolType.Towel, HairLocationType.None, true));

		ToolPaint paint = AddTool<ToolPaint>(parent, ToolType.Paint, HairLocationType.None, true);
		// Small and big paint sizes differ in spray size and sound pan, -0.4 against 0.4.
		// PaintSize names their sounds "PaintSmall …" or "PaintBig …" and their particles
		// "SpraySmallParticles" or "SprayBigParticles".
		paint.paintSizes = new PaintSizeConfig[] { PaintSize(PaintSizeType.Small, 0.15f, -0.4f), PaintSize(PaintSizeType.Big, 0.3f, 0.4f) };
		tools.Add(paint);

		// Hair growing and beard lotion are both ToolGrow. They share this loop prefab and differ
		// only in ToolType and the hair location they affect.
		ParticleSystem grow = Particles("GrowParticles");
		ToolGrow growTool = AddTool<ToolGrow>(parent, ToolType.Grow, HairLocationType.Scalp, true);
		growTool.actionLoopParticleSystemPrefab = grow;
		tools.Add(growTool);
		ToolGrow lotion = AddTool<ToolGrow>(parent, ToolType.BeardGrowingLotion, HairLocationType.Vellus, true);
		lotion.actionLoopParticleSystemPrefab = grow;
		tools.Add(lotion);

		tools.Add(AddTool<ToolAccessoryPlacer>(parent, ToolType.AccessoriesPlacer, HairLocationType.None, false));
		tools.Add(AddTool<ToolPhoto>(parent, ToolType.Photo, HairLocationType.None, false));
		tools.Add(AddTool<ToolPhotoBackgroundSelector>(parent, ToolType.PhotoBackgroundSelector, HairLocationType.None, false));
		tools.Add(AddTool<ToolPhotoFaceChanger>(parent, ToolType.PhotoFaceChanger, HairLocationType.None, false));
		return tools.ToArray();
	}

	// A tool with placeholder sounds in every sound field; loop tools keep toolActionLoopSound, the others toolActionSound.
	static T AddTool<T>(Transform parent, ToolType type, HairLocationType affected, bool loopSound) where T : Tool
	{
		// The tool object is named after its ToolType, for example "Comb", and the same text
		// prefixes its placeholder sounds.
		T tool = Art.Child<T>(parent, type.ToString(), Vector3.zero);
		tool.type = type;
		tool.affectedHairLocationTypes = affected;
		// Sounds fills every empty sound field first, and the branch below then clears the one
		// this kind of tool does not use, so a looping tool ends with toolActionSound null.
		Sounds(tool, type.ToString());
		if (loopSound)
		{
			tool.toolActionSound = null;
		}
		else
		{
			tool.toolActionLoopSound = null;
		}
		return Art.LinearCurves(tool);
	}

	static T Trail<T>(T tool) where T : Tool
	{
		tool.toolTrailPrefab = _trailPrefab;
		// The particle name is the ToolType text plus "Particles", for example "CutParticles", and
		// each tool gets its own new prefab.
		tool.actionParticleSystemPrefab = Particles(tool.type + "Particles");
		return tool;
	}

	static T Smart<T>(T tool) where T : Tool
	{
		tool.applySmartAffectedHair = true;
		return tool;
	}

	static T HairTypeTool<T>(T tool, HairTypeEnum target, ParticleSystem particles) where T : ToolCurlStraightenFrizz
	{
		tool.hairTypeTarget = target;
		// Every hair-type tool aims for a factor of 0, and only the hair type differs between
		// them.
		tool.hairFactorTarget = 0f;
		tool.actionLoopParticleSystemPrefab = particles;
		return tool;
	}

	static ToolBraider.BraidTypeConfig BraidType(ToolBraider.BraidSizeType size)
	{
		ToolBraider.BraidTypeConfig config = new ToolBraider.BraidTypeConfig();
		config.braidSizeType = size;
		// Small braids read the texture from UV offset 0 and big braids from 0.125. Every call
		// makes a new config, so only references that are passed around share one.
		config.braidTypeUvOffset = size == ToolBraider.BraidSizeType.Small ? 0f : 0.125f;
		config.braidTypeVariations = 4;
		return config;
	}

	static PaintSizeConfig PaintSize(PaintSizeType size, float spraySize, float pan)
	{
		PaintSizeConfig config = new PaintSizeConfig();
		config.paintSize = size;
		config.spraySize = spraySize;
		config.canSelectSoundPan = pan;
		Sounds(config, "Paint" + size);
		config.particleSystemPrefab = Particles("Spray" + size + "Particles");
		return config;
	}

	/// <summary>
	/// Each call creates a new root-level object holding a ParticleSystem and turns it into a
	/// prefab, so the same name twice gives two separate prefabs.
	/// </summary>
	static ParticleSystem Particles(string name)
	{
		return Art.Prefab(Art.Child<ParticleSystem>(null, name, Vector3.zero));
	}

	// Gives every public SAEffect/SALoop field still empty a placeholder sound named after it.
	static void Sounds(object target, string prefix)
	{
		// Only public instance fields whose type is exactly SAEffect or SALoop are filled. A field
		// such as toolActionSound on a Comb becomes "Comb toolActionSound", and fields already set
		// are left alone, so a second call changes nothing.
		foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (field.GetValue(target) != null)
			{
				continue;
			}
			if (field.FieldType == typeof(SAEffect))
			{
				field.SetValue(target, Art.Effect(prefix + " " + field.Name));
			}
			else if (field.FieldType == typeof(SALoop))
			{
				field.SetValue(target, Art.Loop(prefix + " " + field.Name));
			}
		}
	}

	// ---- Stations ----

	static T NewStation<T>(Transform parent, StationType type) where T : Station
	{
		// For example, the station whose StationType value is 2 is named after its type plus
		// "Station" and sits at local (-4, 0.8, -3.5).
		GameObject go = Art.Child(parent, type + "Station", new Vector3(-2f * (int)type, 0.8f, StripZ));
		BoxCollider box = go.AddComponent<BoxCollider>();
		// A thin 2.2-wide collider spans the strip. Station icons lie within ±0.9 of its centre,
		// the beard flap's icons reaching 0.7.
		box.size = new Vector3(2.2f, 0.45f, 0.05f);
		T station = go.AddComponent<T>();
		station.type = type;
		station.collider = box;
		// Station sounds are prefixed with the object's name, for example "CuttingStation …".
		Sounds(station, type + "Station");
		return station;
	}

	// An icon: a quad of the given size with its collider on the ToolGUI layer, the icon animations and a shadow.
	static T Icon<T>(Transform parent, string name, ToolType tool, float x, float width = 0.12f, float height = 0.3f) where T : ToolGUI
	{
		// Icons are placed in the station's local space at y 0, slightly in front of its collider.
		GameObject go = Art.Child(parent, name, new Vector3(x, 0f, IconZ));
		go.layer = _layer;
		// The object's scale is the icon's size, so the BoxCollider added below at its default
		// unit size covers exactly width by height.
		go.transform.localScale = new Vector3(width, height, 0.05f);
		Art.Renderer(go, Color.white);
		T gui = go.AddComponent<T>();
		gui.tool = tool;
		// The collider sits on the icon's own object, so its name is the icon name that State
		// prints.
		gui.collider = go.AddComponent<BoxCollider>();
		gui.newToolAnimation = Art.Animation(go, _activate, _idleUse, _deactivate);
		Sounds(gui, name);

		// The shadow is a sibling rather than a child, so the icon's scale does not stretch it.
		// For height 0.3 it sits 0.165 below the icon's centre, at half the icon's z offset.
		GameObject shadow = Art.Child(parent, name + "Shadow", new Vector3(x, -height * 0.55f, IconZ * 0.5f));
		shadow.transform.localScale = new Vector3(width, 0.04f, 1f);
		Art.Renderer(shadow, Color.black);
		shadow.AddComponent<ToolGUIShadow>().toolBase = go.transform;
		return gui;
	}

	static Station Cutting(Transform parent, ToolBraider braider)
	{
		Station station = NewStation<Station>(parent, StationType.Cutting);
		Transform t = station.transform;
		string[] names = { "CombIcon", "BrushIcon", "ScissorsIcon", "TrimmerIcon", "RazorIcon", "HeadRazorIcon", "CurlIcon", "StraightenIcon", "FrizzIcon", "AfroIcon", "BraidSmallIcon", "BraidBigIcon", "BandIcon", "GrowIcon" };
		ToolType[] types = { ToolType.Comb, ToolType.Brush, ToolType.Cut, ToolType.Trimmer, ToolType.Razor, ToolType.ToolRazorHead, ToolType.Curl, ToolType.Straighten, ToolType.Frizz, ToolType.Afro, ToolType.Braider, ToolType.Braider, ToolType.Band, ToolType.Grow };
		for (int i = 0; i < names.Length; i++)
		{
			// Spreads the 14 icons evenly from -0.9 to 0.9, a step of 1.8/13, about 0.138: i = 0
			// gives -0.9 and i = 13 gives 0.9.
			float x = -0.9f + 1.8f * i / (names.Length - 1);
			// Braider appears twice in the table, and both of its entries become ToolGUIBraid
			// icons that differ only by braid type.
			if (types[i] == ToolType.Braider)
			{
				// the small icon shares the braider's first braid type, so it shows selected with the braider
				Icon<ToolGUIBraid>(t, names[i], types[i], x).braidType = names[i] == "BraidSmallIcon" ? braider.activeBraidType : BraidType(ToolBraider.BraidSizeType.Big);
			}
			else
			{
				Icon<ToolGUI>(t, names[i], types[i], x);
			}
		}
		return station;
	}

	static Station Washing(Transform parent)
	{
		Station station = NewStation<Station>(parent, StationType.Washing);
		Transform t = station.transform;
		Shower(t, -0.6f);
		// The three plain washing icons are 0.25 wide, and the shower handle takes the slot at
		// -0.6.
		Icon<ToolGUI>(t, "ShampooIcon", ToolType.Shampoo, -0.15f, 0.25f);
		Icon<ToolGUI>(t, "TowelIcon", ToolType.Towel, 0.25f, 0.25f);
		Icon<ToolGUI>(t, "BlowdryierIcon", ToolType.Blowdryier, 0.65f, 0.25f);
		return station;
	}

	// ToolShower compares the handle's world x with the hair's, so the handle (the ToolGUIShower's object) hangs in the
	// character's plane (SalonScene.CharacterZ), where it looks as it would on the strip from the washing station's camera, scaled to match;
	// its spring rests there. Its collider, a child, stays on the strip while the handle rests, so it is tapped like the others.
	static void Shower(Transform station, float x)
	{
		// The station's camera is the home camera shifted by the station's x, so the icon's strip
		// point and the handle line up on screen.
		Vector3 camera = CameraHome + new Vector3(station.position.x, 0f, 0f);
		Vector3 strip = station.TransformPoint(new Vector3(x, 0f, IconZ));
		// Ratio of the character plane's distance from the camera to the strip point's distance. A
		// plane twice as far away as the strip gives 2, which doubles both the offset along the
		// view ray and the handle art.
		float scale = (SalonScene.CharacterZ - camera.z) / (strip.z - camera.z);
		GameObject go = Art.Child(station, "ShowerIcon", Vector3.zero);
		// Moving along the ray from the camera through the strip point keeps the handle at the
		// same screen position it would have on the strip.
		go.transform.position = camera + (strip - camera) * scale;
		ToolGUIShower gui = go.AddComponent<ToolGUIShower>();
		gui.tool = ToolType.Shower;
		gui.decreaseSensitivityToStartDrag = true;
		gui.newToolAnimation = Art.Animation(go, _activate, _idleUse, _deactivate);
		// The inner child shares the name "ShowerIcon" and carries the collider, so State prints
		// that name for the shower.
		GameObject icon = Art.Child(go.transform, "ShowerIcon", Vector3.zero);
		icon.transform.position = strip;
		icon.layer = _layer;
		gui.collider = icon.AddComponent<BoxCollider>();
		((BoxCollider)gui.collider).size = new Vector3(0.25f, 0.3f, 0.05f);
		// The handle art is scaled by the same ratio so it looks as large as an icon on the strip.
		Art.Renderer(Art.Child(go.transform, "ShowerHandleArt", Vector3.zero), Color.white).transform.localScale = new Vector3(0.25f, 0.3f, 0.05f) * scale;
		// R is chosen so that 5 minus R minus 9.82·mass/k equals the handle's current y. The last
		// term is the sag that the weight adds against stiffness k.
		gui.R = 5f - go.transform.position.y - 9.82f * gui.mass / gui.k;
		Transform hose = Art.Child(go.transform, "ShowerHose", Vector3.zero).transform;
		// The head sits 0.15 above the hose, scaled like the rest of the handle.
		gui.showerHandleHead = Art.Child(hose, "ShowerHead", new Vector3(0f, 0.15f * scale, 0f)).transform;
		gui.showeringParticles = new ParticleSystem[] {
			Art.Child<ParticleSystem>(gui.showerHandleHead, "ShowerWater", Vector3.zero),
			Art.Child<ParticleSystem>(gui.showerHandleHead, "ShowerDrops", Vector3.zero)
		};
		// Index 0 is the water stream and index 1 the drops. State reports playing and rate from
		// index 0.
		gui.showeringParticles[0].emissionRate = 30f;
		gui.showeringParticles[1].emissionRate = 8f;
	}

	static Station Colouring(Transform parent)
	{
		Station station = NewStation<Station>(parent, StationType.Colouring);
		Transform t = station.transform;
		// The two spray cans sit right of the picker at 0.45 and 0.75 and differ only in width and
		// paint size.
		ToolGUIColouring small = Icon<ToolGUIColouring>(t, "CanSmallIcon", ToolType.Paint, 0.45f, 0.2f);
		small.paintSize = PaintSizeType.Small;
		ToolGUIColouring big = Icon<ToolGUIColouring>(t, "CanBigIcon", ToolType.Paint, 0.75f, 0.25f);
		big.paintSize = PaintSizeType.Big;

		// the 12x2 grid: its collider's world bounds are the picking area
		ToolGUIColorPicker picker = Icon<ToolGUIColorPicker>(t, "ColorPickerIcon", ToolType.Paint, -0.35f, 1.1f);
		// The picker quad is 1.1 wide at x -0.35, so it spans local x -0.9 to 0.2.
		picker.colors = ColorGrid(picker.gameObject);
		// The picker tints the renderers of both cans, in small-then-big order.
		picker.canRenderers = new Renderer[] { small.GetComponent<Renderer>(), big.GetComponent<Renderer>() };
		picker.colorPickerAnimation = Art.Animation(Art.Child(t, "ColorPickerPanel", new Vector3(-0.35f, 0f, 0f)), Art.Clip("open", 0.4f), Art.Clip("close", 0.4f));
		picker.selectedGradient = Art.Gradient(Color.white, Color.white);
		// The indicator sits twice the icon offset toward the camera so it draws over the picker
		// grid.
		GameObject indicator = Art.Child(t, "ColorPickerIndicator", new Vector3(-0.35f, 0f, IconZ * 2f));
		indicator.transform.localScale = Vector3.one * 0.08f;
		indicator.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);   // up faces the camera: it moves in the strip's plane
		Art.Renderer(indicator, Color.white);
		picker.colorPickerIndicator = indicator.AddComponent<ColorPickerIndicator>();
		// The small can starts as this station's selected icon.
		station.selectedToolGUI = small;
		return station;
	}

	static ColorPickerGUI ColorGrid(GameObject go)
	{
		ColorPickerGUI grid = go.AddComponent<ColorPickerGUI>();
		// An empty list of starting colours leaves the grid with only the sections set below.
		grid.startingColors = new ColorPickerStartingColor[0];
		// Writes into section arrays the component already holds, which need at least 12 slots per
		// row.
		for (int i = 0; i < 12; i++)
		{
			// Steps a twelfth of the way round the wheel: i = 0 gives red (1,0,0), and i = 4 gives
			// h = 1/3 and green (0,1,0).
			Color hue = Hue(i / 12f);
			Color pastel = Color.Lerp(hue, Color.white, 0.5f);
			// Top row: 40% darker hue to the pure hue, with the pastel, a half blend with white,
			// at the bottom.
			grid.colorSectionsTop[i] = Section(Color.Lerp(hue, Color.black, 0.4f), hue, pastel);
			// Bottom row: pastel to a lighter pastel, with the pure hue at the bottom.
			grid.colorSectionsBottom[i] = Section(pastel, Color.Lerp(pastel, Color.white, 0.5f), hue);
		}
		// The rainbow section is placed at row 1, column 11 and offers three two-colour gradients.
		grid.rainbowSection = new ColorPickerRainbowSection();
		grid.rainbowSection.rowPos = 1;
		grid.rainbowSection.columnPos = 11;
		grid.rainbowSection.topToBottomGradients = new Gradient[] {
			Art.Gradient(Color.red, Color.yellow), Art.Gradient(Color.green, Color.cyan), Art.Gradient(Color.blue, Color.magenta)
		};
		return grid;
	}

	// A full-saturation colour around the colour wheel (h in 0..1).
	static Color Hue(float h)
	{
		// Each channel is a clamped triangle wave of h·6. At h = 0.5 this gives r = 0, g = 1, b =
		// 1, which is cyan.
		float r = Mathf.Clamp01(Mathf.Abs(h * 6f - 3f) - 1f);
		float g = Mathf.Clamp01(2f - Mathf.Abs(h * 6f - 2f));
		float b = Mathf.Clamp01(2f - Mathf.Abs(h * 6f - 4f));
		return new Color(r, g, b, 1f);
	}

	static ColorPickerSection Section(Color topRoot, Color topTip, Color bottom)
	{
		ColorPickerSection section = new ColorPickerSection();
		section.gradientTop = Art.Gradient(topRoot, topTip);
		// The bottom gradient runs to the same tip colour as the top one.
		section.gradientBottom = Art.Gradient(bottom, topTip);
		return section;
	}

	static Station Beard(Transform parent)
	{
		BeardStation station = NewStation<BeardStation>(parent, StationType.Beard);
		Transform t = station.transform;
		// The lotion icon stays outside the flap, and it is the station's first selected icon.
		station.growLotionToolGUI = Icon<ToolGUI>(t, "BeardLotionIcon", ToolType.BeardGrowingLotion, -0.7f, 0.25f);
		// The flap sits at local x 0.2, so its five icons at -0.5 to 0.5 end up between -0.3 and
		// 0.7 on the station.
		GameObject flap = Art.Child(t, "ToolFlap", new Vector3(0.2f, 0f, 0f));
		station.toolFlap = Art.Animation(flap, Art.Clip("open", 0.4f), Art.Clip("openIdle", 1f, WrapMode.Loop), Art.Clip("close", 0.4f), Art.Clip("closeIdle", 1f, WrapMode.Loop));
		// The flap starts in its looping closed pose, played on enable.
		station.toolFlap.clip = station.toolFlap.GetClip("closeIdle");
		station.toolFlap.playAutomatically = true;
		station.toolsInFlap = new List<ToolGUI> {
			Icon<ToolGUI>(flap.transform, "BeardBrushIcon", ToolType.BeardBrush, -0.5f, 0.2f),
			Icon<ToolGUI>(flap.transform, "BeardTrimmerIcon", ToolType.Trimmer, -0.25f, 0.2f),
			Icon<ToolGUI>(flap.transform, "BeardRazorIcon", ToolType.Razor, 0f, 0.2f),
			Icon<ToolGUI>(flap.transform, "ShavingFoamIcon", ToolType.ShavingFoam, 0.25f, 0.2f),
			Icon<ToolGUI>(flap.transform, "BeardScissorsIcon", ToolType.Cut, 0.5f, 0.2f)
		};
		// Index 4 is the scissors icon, so this index must follow the list's order.
		station.scissorsToolGUI = station.toolsInFlap[4];
		station.selectedToolGUI = station.growLotionToolGUI;
		return station;
	}

	static Station Accessories(Transform parent)
	{
		Station station = NewStation<Station>(parent, StationType.Accessories);
		Transform t = station.transform;
		// The props box holds three items, and its lid animates 0.15 above it and holds each end
		// pose.
		ToolGUIAccessoryPlacer props = Box(t, "PropsBoxIcon", -0.45f);
		// The counts 3, 1 and 2 go to itemsToSpawnWhilePlacing on each prefab.
		props.accessoriesList = new Accessory[] {
			Item<Accessory>("HairClip", AccessoryType.Prop, 3, Color.magenta),
			Item<Accessory>("Hat", AccessoryType.Prop, 1, Color.blue),
			Item<Accessory>("Bow", AccessoryType.Prop, 2, Color.red)
		};
		props.boxAnimation = Art.Animation(Art.Child(t, "PropsBoxLid", new Vector3(-0.45f, 0.15f, 0f)), Art.Clip("open", 0.4f, WrapMode.ClampForever), Art.Clip("close", 0.4f, WrapMode.ClampForever));

		ToolGUIAccessoryPlacer clothes = Box(t, "ClothesBoxIcon", 0.45f);
		ClothAccessory shirt = Item<ClothAccessory>("Shirt", AccessoryType.Clothing, 1, Color.green);
		shirt.clothType = ClothType.Shirt;
		ClothAccessory dress = Item<ClothAccessory>("Dress", AccessoryType.Clothing, 1, Color.yellow);
		dress.clothType = ClothType.Dress;
		clothes.accessoriesList = new Accessory[] { shirt, dress };
		// The clothes box gets a shadow just above its base, drawn in front of the icons.
		GameObject shadow = Art.Child(t, "ClothesItemShadow", new Vector3(0.45f, 0.05f, IconZ * 2f));
		shadow.transform.localScale = new Vector3(0.2f, 0.04f, 1f);
		Art.Renderer(shadow, Color.black);
		clothes.shadowTransform = shadow.transform;
		return station;
	}

	// An accessory box: its item grows from inside the box to just above it. The box, at unit scale, has a sphere
	// collider that it stretches up to the grown item (adaptativeCollider), so the item is grabbed where it shows.
	static ToolGUIAccessoryPlacer Box(Transform station, string name, float x)
	{
		ToolGUIAccessoryPlacer box = Icon<ToolGUIAccessoryPlacer>(station, name, ToolType.AccessoriesPlacer, x, 0.4f);
		// Icon's BoxCollider is removed at once, so only the sphere added below remains.
		Object.DestroyImmediate(box.collider);
		// Resetting the scale to 1 means the sphere's 0.25 radius is measured in the station's
		// units rather than the 0.4 × 0.3 icon size.
		box.transform.localScale = Vector3.one;
		SphereCollider sphere = box.gameObject.AddComponent<SphereCollider>();
		sphere.radius = 0.25f;
		box.collider = sphere;
		box.adaptativeCollider = true;
		// Items grow from a 0.04 scale at the box's own height to 0.2 at 0.3 above it.
		box.appearStartTransform = Art.Child(station, name + "ItemStart", new Vector3(x, 0f, IconZ * 2f)).transform;
		box.appearStartTransform.localScale = Vector3.one * 0.04f;
		box.appearEndTransform = Art.Child(station, name + "ItemEnd", new Vector3(x, 0.3f, IconZ * 2f)).transform;
		box.appearEndTransform.localScale = Vector3.one * 0.2f;
		return box;
	}

	static T Item<T>(string name, AccessoryType type, int copies, Color color) where T : Accessory
	{
		// Accessory prefabs are created at the scene root, scaled to 0.2, and coloured to tell
		// them apart.
		GameObject go = Art.Child(null, name, Vector3.zero);
		go.transform.localScale = Vector3.one * 0.2f;
		Art.Renderer(go, color);
		T item = go.AddComponent<T>();
		item.accessoryType = type;
		// The sound type simply copies the accessory type.
		item.accessorySoundType = type;
		item.itemsToSpawnWhilePlacing = copies;
		BoxCollider box = go.AddComponent<BoxCollider>();
		// In local units the collider is a unit square 0.1 deep, which becomes 0.2 across after
		// the object's scale.
		box.size = new Vector3(1f, 1f, 0.1f);
		item.collider = box;
		// Only clothing gets a material of its own, named after the item.
		ClothAccessory cloth = item as ClothAccessory;
		if (cloth != null)
		{
			cloth.clothMaterial = Art.Material(name, color);
		}
		return Art.Prefab(item);
	}

	static Station Photo(Transform parent)
	{
		PhotoStation station = NewStation<PhotoStation>(parent, StationType.Photo);
		Transform t = station.transform;

		// The background selector, its machine and its calendar all sit around local x -0.55.
		ToolGUIPhotoBackgroundSelector selector = Icon<ToolGUIPhotoBackgroundSelector>(t, "BackgroundIcon", ToolType.PhotoBackgroundSelector, -0.55f, 0.35f);
		Animation machine = Art.Animation(Art.Child(t, "BackgroundMachine", new Vector3(-0.55f, 0.15f, 0f)), Art.Clip("changeBackground", 0.5f));
		GameObject calendar = Art.Child(t, "BackgroundCalendar", new Vector3(-0.55f, 0f, 0f));
		Animation calendarAnimation = Art.Animation(calendar, Art.Clip("changeBackground", 0.5f), Art.Clip("OnTouchInCalendar", 0.2f, WrapMode.ClampForever), Art.Clip("OnTouchOutCalendar", 0.2f));
		// These fields are written by name through reflection, so a renamed field makes Set throw.
		Set(selector, "_backgroundMachine", machine);
		Set(selector, "_backgroundCalendar", calendarAnimation);
		// Calendar pages are drawn slightly in front of the calendar.
		selector.backgroundGUI = Pool(calendar.transform, "CalendarPage", new Vector3(0f, 0f, IconZ * 2f), 0.25f);
		// the backdrop behind the character, shown only at this station
		GameObject backdrop = Art.Child(t, "PhotoBackdrop", Vector3.zero);
		// The backdrop is placed in world space behind the character, far from the camera at z -5.
		backdrop.transform.position = new Vector3(0f, 1.6f, 1.5f);
		selector.background = Pool(backdrop.transform, "Backdrop", Vector3.zero, 4f);
		GameObject preview = Art.Child(t, "PhotoBackgroundPreview", new Vector3(0f, 0.15f, 0f));
		preview.AddComponent<MeshFilter>();
		preview.AddComponent<MeshRenderer>().sharedMaterial = Art.Material("PhotoBackgroundPreview", Color.white);
		Set(selector, "_backgroundOnPhotoMesh", preview.GetComponent<MeshFilter>());
		// Three placeholder quads form the default background list the selector chooses from.
		AppContentSelector meshes = Art.Child<AppContentSelector>(t, "BackgroundMeshes", Vector3.zero);
		MeshListContent list = Art.Child<MeshListContent>(meshes.transform, "DefaultBackgrounds", Vector3.zero);
		list.contentType = AppContentSelectorEnum.Default;
		list.meshes = new Mesh[] { Art.Quad("BackgroundBeach"), Art.Quad("BackgroundCity"), Art.Quad("BackgroundSpace") };
		selector.backgroundMeshesSelector = meshes;

		ToolGUIPhoto photo = Icon<ToolGUIPhoto>(t, "PhotoIcon", ToolType.Photo, 0f, 0.3f);
		// The capture camera starts disabled, so it renders only when the photo tool drives it.
		Camera capture = Art.Child<Camera>(t, "PhotoCaptureCamera", Vector3.zero);
		capture.transform.position = new Vector3(0f, 1.6f, -3f);
		capture.fieldOfView = 40f;
		// A culling mask of 1 renders layer 0 only, so icons on the ToolGUI layer stay out of
		// photos.
		capture.cullingMask = 1;
		capture.enabled = false;
		photo.captureCamera = capture;
		// The watermark is a 64 × 32 placeholder texture.
		photo.watermarkTexture = Art.Texture("Watermark", 64, 32);
		station.photoGUI = photo;
		station.selectedToolGUI = photo;

		// The face changer icon has no further setup beyond what Icon gives it.
		Icon<ToolGUIPhotoFaceChanger>(t, "FaceChangerIcon", ToolType.PhotoFaceChanger, 0.55f, 0.3f);
		return station;
	}

	static BackgroundMeshPool Pool(Transform parent, string name, Vector3 localPosition, float size)
	{
		BackgroundMeshPool pool = new BackgroundMeshPool();
		// Each pool holds two mesh objects at the same spot and scale, sharing one material name.
		pool.meshFilters = new MeshFilter[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject go = Art.Child(parent, name + i, localPosition);
			go.transform.localScale = Vector3.one * size;
			pool.meshFilters[i] = go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>().sharedMaterial = Art.Material(name, Color.white);
		}
		return pool;
	}

	static void Set(object target, string field, object value)
	{
		// A field missing on the runtime type makes GetField return null, and the SetValue call
		// then throws.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}

	static object Get(object target, string field)
	{
		// Walks up the base types with DeclaredOnly, so private fields declared on a base class
		// are found too. It returns null when no type in the chain declares the field.
		for (System.Type type = target.GetType(); type != null; type = type.BaseType)
		{
			FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (info != null)
			{
				return info.GetValue(target);
			}
		}
		return null;
	}

	// ---- State ----

	public static void State(TextWriter w)
	{
		Game game = Game.Instance;
		// Nothing is written before Build has filled the station list.
		if (game == null || game.stationManager == null || game.stationManager.stations == null)
		{
			return;
		}
		foreach (Station station in game.stationManager.stations)
		{
			// Each station line reads like "station Cutting started True selected CombIcon
			// current", with "-" when no icon is selected.
			w.WriteLine("station " + station.type + " started " + station.stationStarted + " selected " + (station.selectedToolGUI != null ? station.selectedToolGUI.collider.name : "-")
				+ (station == game.stationManager.station ? " current" : ""));
			// This includes flap icons and the shower, whose inner collider name is printed.
			foreach (ToolGUI gui in station.GetComponentsInChildren<ToolGUI>())
			{
				w.WriteLine("  icon " + gui.collider.name + " tool " + gui.tool + " clip " + Playing(gui.newToolAnimation));
			}
		}

		BeardStation beard = Object.FindObjectOfType<BeardStation>();
		if (beard != null)
		{
			// The flap state comes from a private field read by reflection.
			w.WriteLine("beard flap " + ((bool)Get(beard, "_flapClosed") ? "closed" : "open") + " clip " + Playing(beard.toolFlap));
		}

		ToolGUIColorPicker picker = Object.FindObjectOfType<ToolGUIColorPicker>();
		if (picker != null)
		{
			string keys = "";
			// The selected gradient's keys are listed as RGB triples, without alpha.
			foreach (GradientColorKey key in picker.selectedGradient.colorKeys)
			{
				keys += " " + Colour(key.color);
			}
			w.WriteLine("picker gradient" + keys + " panel " + Playing(picker.colorPickerAnimation) + " indicator " + Vec(picker.colorPickerIndicator.transform.position));
			// The active gradient is sampled at its start, middle and end.
			Gradient active = SharedGameState.Instance.activeColorGradient;
			if (active != null)
			{
				w.WriteLine("active colour " + Colour(active.Evaluate(0f)) + " " + Colour(active.Evaluate(0.5f)) + " " + Colour(active.Evaluate(1f)));
			}
		}

		// These lookups rely on Build having registered a ToolPaint and a ToolBraider.
		ToolPaint paint = game.toolManager.ToolTypeToTool(ToolType.Paint) as ToolPaint;
		ToolBraider braider = game.toolManager.ToolTypeToTool(ToolType.Braider) as ToolBraider;
		w.WriteLine("paint size " + paint.paintSize + " braid type " + (braider.activeBraidType != null ? braider.activeBraidType.braidSizeType.ToString() : "-"));

		ToolGUIShower shower = Object.FindObjectOfType<ToolGUIShower>();
		ToolShower showerTool = game.toolManager.ToolTypeToTool(ToolType.Shower) as ToolShower;
		if (shower != null)
		{
			w.WriteLine("shower handle " + Vec(shower.transform.position) + " head " + Vec(shower.showerHandleHead.position) + " grabbed " + showerTool.showerHandleGrabbed
				+ " water " + shower.showeringParticles[0].isPlaying + " rate " + F(shower.showeringParticles[0].emissionRate));
		}

		// There is one line per accessory box, listing the current item, whether a drag is in
		// progress, and each prefab's remaining count.
		foreach (ToolGUIAccessoryPlacer box in Object.FindObjectsOfType<ToolGUIAccessoryPlacer>())
		{
			Accessory item = (Accessory)Get(box, "_accessory");
			string left = "";
			foreach (Accessory prefab in box.accessoriesList)
			{
				left += " " + prefab.name + "=" + F(prefab.itemsToSpawnLeft);
			}
			w.WriteLine("box " + box.collider.name + " index " + Get(box, "_currentIndex") + " item " + (item != null ? item.name + " at " + Vec(item.transform.position) : "-")
				+ " dragging " + (Get(box, "_accessoryDragging") != null) + " left" + left);
		}

		ToolGUIPhotoBackgroundSelector selector = Object.FindObjectOfType<ToolGUIPhotoBackgroundSelector>();
		if (selector != null)
		{
			// Index, preview mesh and animations are read from private fields, and "shown"
			// reflects the first backdrop renderer.
			MeshFilter onPhoto = (MeshFilter)Get(selector, "_backgroundOnPhotoMesh");
			w.WriteLine("background index " + Get(selector, "_currentIndex") + " mesh " + (onPhoto.sharedMesh != null ? onPhoto.sharedMesh.name : "-")
				+ " calendar " + Playing((Animation)Get(selector, "_backgroundCalendar")) + " machine " + Playing((Animation)Get(selector, "_backgroundMachine"))
				+ " shown " + selector.background.meshFilters[0].GetComponent<Renderer>().enabled);
		}
		ToolGUIPhoto photo = Object.FindObjectOfType<ToolGUIPhoto>();
		if (photo != null)
		{
			// Shows the image saver's last saved path, or "-" before any save.
			w.WriteLine("photo taking " + photo.takingPhoto + " saved " + (Telvelix.Camera.ImageSaver.LastSavedPath ?? "-"));
		}
	}

	static string Playing(Animation animation)
	{
		string names = "";
		if (animation != null)
		{
			// Each playing clip is joined with commas, and "-" is returned when nothing plays or
			// there is no animation.
			foreach (AnimationState state in animation)
			{
				if (animation.IsPlaying(state.name))
				{
					names += (names.Length > 0 ? "," : "") + state.name;
				}
			}
		}
		return names.Length > 0 ? names : "-";
	}

	static string F(float f)
	{
		// Prints up to three decimals with a dot in any locale: 1.23456 becomes "1.235" and 2
		// becomes "2".
		return f.ToString("0.###", CultureInfo.InvariantCulture);
	}

	static string Vec(Vector3 v)
	{
		return "(" + F(v.x) + "," + F(v.y) + "," + F(v.z) + ")";
	}

	static string Colour(Color c)
	{
		return "(" + F(c.r) + "," + F(c.g) + "," + F(c.b) + ")";
	}
}

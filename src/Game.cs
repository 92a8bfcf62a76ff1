using System;
using UnityEngine;

/**
	The salon's root. Init (in Awake): the SubComponents in field order, so GameStateLoader.Awake
	can select a station. Setup: the managers on this object, then the SubComponents' Setup
	(characterManager instantiates the Character, which gets its Init and Setup before toolManager),
	then the other masters (stations, tool GUIs). Each frame, after every master's LateTick:
	the station update, the hair update and mesh upload, the particle and hair type managers.
	Unsetup (on destroy) undoes the managers' Setup.
*/
public class Game : RootBehaviour<Game>
{
	// SubComponents, set up in this order
	public CameraManager cameraManager;
	public CharacterManager characterManager;
	public ToolManager toolManager;
	public StationManager stationManager;
	public ColorManager colorManager;
	public BackgroundManager backgroundManager;
	public LightManager lightManager;
	public SalonEnterManager salonEnterManager;
	public DeviceLockFilterManager deviceLockFilterManager;
	public UpdateManager updateManager = new UpdateManager();

	// Components on the Game object
	public AnimationCurveManager curveManager;
	public ParticleEffectsManager particleEffectsManager;
	public SalonGUIManager guiManager;
	public ClothManager clothManager;
	public AccessoryManager accessoryManager;
	public HairTypeManager hairTypeManager;
	public AudioManager audioManager;
	public HairAttachedParticlesManager hairAttachedParticlesManager;
	public MusicManager musicManager;
	public TimeOfDayManager timeOfDayManager;

	[NonSerialized]
	public bool changingScene;

	// The game clock, readable from the hair and tool code (also in the menu)
	public static float time { get { return Time.time; } }
	public static float deltaTime { get { return Time.deltaTime; } }

	public override void Init()
	{
		SharedGameState.loadedLevel = Application.loadedLevel;

		InitSubComponent(ref cameraManager);
		InitSubComponent(ref characterManager);
		InitSubComponent(ref toolManager);
		InitSubComponent(ref stationManager);
		InitSubComponent(ref colorManager);
		InitSubComponent(ref backgroundManager);
		InitSubComponent(ref lightManager);
		InitSubComponent(ref salonEnterManager);
		InitSubComponent(ref deviceLockFilterManager);
	}

	public override void Setup()
	{
		clothManager.Init(transform);
		hairTypeManager.Init(transform);
		particleEffectsManager.Setup(transform);
		timeOfDayManager.Setup(transform);
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();

		stationManager.OnStationUpdate();
		Character character = characterManager.characterInstance;
		if (character != null)
		{
			character.characterHairs.HairUpdate();
			character.characterHairs.UpdateHairMeshData();
		}
		particleEffectsManager.LateTick();
		hairTypeManager.LateTick();
	}

	public override void Unsetup()
	{
		toolManager.Unsetup();
		particleEffectsManager.Unsetup();
		hairTypeManager.Unsetup();
		timeOfDayManager.Unsetup();
	}

	void OnApplicationPause(bool pause)
	{
		timeOfDayManager.OnPause(pause);
	}
}

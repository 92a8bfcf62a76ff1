/**
	The scene's root master (Game in the salon, MainMenuManager in the menu). The scene creates it
	first. Awake: Instance, Root.SetRoot, register, own Init (with its SubComponents), so other
	objects' Awake can use it. Start: Init of every other master, then Setup of all (root first),
	then LateSetup of all. Then Tick in Update, LateTick in LateUpdate, FixedTick in FixedUpdate,
	in registration order. Instance is cleared when the root is destroyed.
*/
public class RootBehaviour<T> : MasterBehaviour where T : RootBehaviour<T>
{
	public static T Instance { get; private set; }

	protected virtual void Awake()
	{
		Instance = (T)this;
		Root.SetRoot(this);
		Register();
		DoInit();
	}

	protected virtual void Start()
	{
		MasterBehaviour[] masters = Root.MasterBehaviours.ToArray();
		for (int i = 0; i < masters.Length; i++)
		{
			masters[i].DoInit();
		}
		for (int i = 0; i < masters.Length; i++)
		{
			masters[i].DoSetup();
		}
		// again from the list: masters made during Setup (the Character) get their LateSetup too
		masters = Root.MasterBehaviours.ToArray();
		for (int i = 0; i < masters.Length; i++)
		{
			masters[i].DoLateSetup();
		}
	}

	protected virtual void Update()
	{
		MasterBehaviour[] masters = Root.MasterBehaviours.ToArray();
		for (int i = 0; i < masters.Length; i++)
		{
			masters[i].DoTick();
		}
	}

	protected virtual void LateUpdate()
	{
		MasterBehaviour[] masters = Root.MasterBehaviours.ToArray();
		for (int i = 0; i < masters.Length; i++)
		{
			masters[i].DoLateTick();
		}
	}

	protected virtual void FixedUpdate()
	{
		MasterBehaviour[] masters = Root.MasterBehaviours.ToArray();
		for (int i = 0; i < masters.Length; i++)
		{
			masters[i].DoFixedTick();
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if ((object)Instance == this)
		{
			Instance = null;
		}
		if (Root.root == (object)this)
		{
			Root.SetRoot(null);
		}
	}
}

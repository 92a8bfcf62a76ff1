using System.Collections.Generic;
using UnityEngine;

/**
	Base of the game's components driven by the scene's root (RootBehaviour). A master registers
	with Root when it is enabled (OnEnable, so a subclass Awake cannot hide it) and the root runs
	its phases: Init, Setup, LateSetup once, then Tick, LateTick, FixedTick each frame, Unsetup
	when it is destroyed. Each phase runs the virtual, then the same phase of its SubComponents,
	even where a subclass overrides the virtual without calling base.
	A master made after the root's Init pass (e.g. an instantiated Character) gets Init, Setup
	(and LateSetup once the root has had it) right after the call that made it returns.
	Subclasses that need OnEnable/OnDisable/OnDestroy override them and call base.
*/
public class MasterBehaviour : MonoBehaviour
{
	[HideInInspector]
	public Transform trans;

	// 0 registered, 1 Init done, 2 Setup done, 3 LateSetup done
	internal int phase;
	internal bool registered;

	private List<SubComponent> _subComponents;

	private static bool _newMasters;

	virtual public void Init() { }
	virtual public void Setup() { }
	virtual public void LateSetup() { }
	virtual public void Tick() { }
	virtual public void LateTick() { }
	virtual public void FixedTick() { }
	virtual public void Unsetup() { }

	protected void InitSubComponent<T>(ref T subComponent) where T : SubComponent, new()
	{
		InitPublicSubComponent(ref subComponent);
	}

	public T InitPublicSubComponent<T>(ref T subComponent) where T : SubComponent, new()
	{
		if (subComponent == null)
		{
			subComponent = new T();
		}

		subComponent.master = this;
		subComponent.trans = transform;

		if (_subComponents == null)
		{
			_subComponents = new List<SubComponent>();
		}
		_subComponents.Add(subComponent);

		subComponent.Init();
		return subComponent;
	}

	#region Registration

	protected virtual void OnEnable()
	{
		Register();
	}

	protected virtual void OnDisable()
	{
		registered = false;
		Root.RemoveMaster(this);
	}

	protected virtual void OnDestroy()
	{
		if (phase >= 2)
		{
			Unsetup();
		}
	}

	internal void Register()
	{
		if (registered)
		{
			return;
		}

		trans = transform;
		registered = true;
		_newMasters = true;
		Root.AddMaster(this);
	}

	#endregion

	#region Phases (driven by RootBehaviour)

	internal void DoInit()
	{
		if (phase != 0)
		{
			return;
		}

		phase = 1;
		trans = transform;
		Init();
	}

	internal void DoSetup()
	{
		if (phase != 1)
		{
			return;
		}

		phase = 2;
		Setup();
		SetupNewMasters();
		for (int i = 0; _subComponents != null && i < _subComponents.Count; i++)
		{
			_subComponents[i].Setup();
			SetupNewMasters();
		}
	}

	internal void DoLateSetup()
	{
		if (phase != 2)
		{
			return;
		}

		phase = 3;
		LateSetup();
		SetupNewMasters();
		for (int i = 0; _subComponents != null && i < _subComponents.Count; i++)
		{
			_subComponents[i].LateSetup();
			SetupNewMasters();
		}
	}

	internal void DoTick()
	{
		if (phase != 3 || !registered)
		{
			return;
		}

		Tick();
		SetupNewMasters();
		for (int i = 0; _subComponents != null && i < _subComponents.Count; i++)
		{
			_subComponents[i].Tick();
			SetupNewMasters();
		}
	}

	internal void DoLateTick()
	{
		if (phase != 3 || !registered)
		{
			return;
		}

		LateTick();
		SetupNewMasters();
		for (int i = 0; _subComponents != null && i < _subComponents.Count; i++)
		{
			_subComponents[i].LateTick();
			SetupNewMasters();
		}
	}

	internal void DoFixedTick()
	{
		if (phase != 3 || !registered)
		{
			return;
		}

		FixedTick();
		SetupNewMasters();
		for (int i = 0; _subComponents != null && i < _subComponents.Count; i++)
		{
			_subComponents[i].FixedTick();
			SetupNewMasters();
		}
	}

	// Masters registered since the root's Init pass: all get Init, then all get Setup, then
	// LateSetup if the root is past its own.
	private static void SetupNewMasters()
	{
		if (!_newMasters || Root.MasterBehaviours == null)
		{
			return;
		}

		_newMasters = false;
		List<MasterBehaviour> newMasters = Root.MasterBehaviours.FindAll(m => m.phase == 0);
		if (newMasters.Count == 0)
		{
			return;
		}

		MasterBehaviour root = Root.root as MasterBehaviour;
		for (int i = 0; i < newMasters.Count; i++)
		{
			newMasters[i].DoInit();
		}
		for (int i = 0; i < newMasters.Count; i++)
		{
			newMasters[i].DoSetup();
		}
		if (root != null && root.phase == 3)
		{
			for (int i = 0; i < newMasters.Count; i++)
			{
				newMasters[i].DoLateSetup();
			}
		}
	}

	#endregion
}

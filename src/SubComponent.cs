using UnityEngine;

public class SubComponent  {
	/**
		This is a reference to the master component
		you should always store this reference in this class.
	*/
	[HideInInspector]
	public MasterBehaviour master;

	[HideInInspector]
	public Transform trans;

	/// <summary>
	/// Empty hooks; subclasses override only the ones they need.
	/// </summary>
	virtual public void Init() { }
	virtual public void Setup() { }
	virtual public void LateSetup() { } 
	virtual public void Tick() { }
	virtual public void LateTick() { }
	virtual public void FixedTick() { }

	/// <summary>
	/// Lets subclasses call print as MonoBehaviour code does, going to Debug.Log.
	/// </summary>
	protected void print(object message)
	{
		Debug.Log(message);
	}
	
}

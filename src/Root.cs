/*
 * Static registry that records MasterBehaviour objects only after a root has been set: AddMaster
 * and RemoveMaster return early while root is null, and SetRoot replaces the list with a fresh
 * empty one.
 */
using System.Collections.Generic;


public class Root
{
	static public object root;
	static public List<MasterBehaviour> MasterBehaviours;

	static public void AddMaster(MasterBehaviour masterBehaviour)
	{
		if (root == null)
		{
			return;
		}

		if (MasterBehaviours == null)
		{
			MasterBehaviours = new List<MasterBehaviour>();
		}
		MasterBehaviours.Add(masterBehaviour);
	}

	internal static void RemoveMaster(MasterBehaviour masterBehaviour)
	{
		if (root == null)
			return;
		
		if (MasterBehaviours == null)
			MasterBehaviours = new List<MasterBehaviour>();
		
		MasterBehaviours.Remove(masterBehaviour);
	}

	internal static void SetRoot(object rootBehaviour)
	{
		MasterBehaviours = new List<MasterBehaviour>();
		root = rootBehaviour;
	}
}

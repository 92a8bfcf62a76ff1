/*
 * Generic base that keeps a static list of currently enabled instances for each closed type T:
 * OnEnable adds, OnDisable removes, and Instances creates the list lazily.
 */
using System.Collections.Generic;
using UnityEngine;


public class MultiBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	static private List<T> _instances;
	static public List<T> Instances
	{
		get
		{
			if (_instances == null)
			{
				_instances = new List<T>();
			}

			return _instances;
		}
	}

	protected void OnEnable()
	{
		if (_instances == null)
		{
			_instances = new List<T>();
		}
		Instances.Add(this as T);
	}

	protected void OnDisable()
	{
		_instances.Remove(this as T);
	}
}

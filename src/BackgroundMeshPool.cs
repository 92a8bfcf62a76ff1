using System;
using UnityEngine;

// The photo backdrop's MeshFilters: Load puts the new background on the next filter in turn
// (the previous one keeps its mesh while the change animation plays); Show/Hide toggle their renderers.
[Serializable]
public class BackgroundMeshPool {
	public MeshFilter[] meshFilters;
	private int _current;

	public void Setup(Mesh mesh) {
		_current = 0;
		for (int i = 0; i < meshFilters.Length; i++) {
			meshFilters[i].sharedMesh = mesh;
		}
	}

	public void Show() {
		SetVisible(true);
	}

	public void Hide() {
		SetVisible(false);
	}

	public void Load(Mesh mesh) {
		_current = (_current + 1) % meshFilters.Length;
		meshFilters[_current].sharedMesh = mesh;
	}

	private void SetVisible(bool visible) {
		for (int i = 0; i < meshFilters.Length; i++) {
			meshFilters[i].GetComponent<Renderer>().enabled = visible;
		}
	}
}

/*
 * Serializable sub-component holding the sky mesh filter and two tint materials.
 */
using UnityEngine;
using System;

[Serializable]
public class BackgroundManager : SubComponent {
	public MeshFilter skyMeshFilter;
	
	public Material tintMaterial;
	public Material skyTintMaterial;
}

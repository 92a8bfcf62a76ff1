/*
 * Spawns and tracks particle effects under one parent transform. Setup must run first: it stores
 * the parent, builds the projection plane, caches the main camera, fills every ParticleFx pool and
 * creates the lists that Instantiate and InstantiateToolParticles append to. Pooled effects are
 * played or emitted by casting an EffectType to an index into particleFx.
 * WorldPositionToParticlePlane can first project a position onto a fixed plane in front of the
 * camera. Unsetup clears the lists and drops the references.
 */
#pragma warning disable 649
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class ParticleEffectsManager : MonoBehaviour {

	public ParticleFx[] particleFx;

	[NonSerialized] private List<ParticleSystem> _particleGOs;
	[NonSerialized] private List<ToolParticleSystem> _toolParticles;

	public Plane particlesPlane;

	Transform _transform;
	Camera _mainCam;

	public void Setup(Transform transform) {

		_transform = transform;
		// A plane facing +Z through (0, 0, -0.4), so every point on it has z = -0.4.
		particlesPlane = new Plane(Vector3.forward, -Vector3.forward * 0.4f);
		_mainCam = Game.Instance.cameraManager.mainCamera;

		for (int i = 0; i < particleFx.Length; i++)
		{
			particleFx[i].Setup();
		}

		_particleGOs = new List<ParticleSystem>();
		_toolParticles = new List<ToolParticleSystem>();
	}

	public void Unsetup() {

		if (_toolParticles == null) return;
		_toolParticles.Clear();
		_particleGOs.Clear();
		_toolParticles = null;
		_transform = null;
		_mainCam = null;
	}

	public ParticleSystem Instantiate(ParticleSystem particle) {

		ParticleSystem particleSystem = Instantiate<ParticleSystem>(particle);
		// The position is set before parenting, and assigning Transform.parent keeps the world
		// position, so the copy starts at (0, -666, 0).
		particleSystem.transform.position = Vector3.down * 666f;
		particleSystem.transform.parent = _transform;
		_particleGOs.Add(particleSystem);

		return particleSystem;
	}

	/// <summary>
	/// Keeps the screen position of worldPos but slides it along the camera ray onto
	/// particlesPlane, so an effect drawn there lines up on screen with the object.
	/// </summary>
	public Vector3 WorldPositionToParticlePlane(Vector3 worldPos) {

		Vector3 screenPos = _mainCam.WorldToScreenPoint(worldPos);
		Ray ray = _mainCam.ScreenPointToRay(screenPos);
		float dis;
		particlesPlane.Raycast(ray, out dis);
		Vector3 hitPos = ray.GetPoint(dis);

		return hitPos;
	}

	public ToolParticleSystem InstantiateToolParticles(ParticleSystem particlePrefab) {
		
		if (particlePrefab != null)
		{
			GameObject particlePrefabGO = particlePrefab.gameObject;
			int numToolParticles = _toolParticles.Count;
			// Only one instance is kept per prefab, so a repeat request returns the cached
			// instance instead of spawning another.
			for (int i = 0; i < numToolParticles; i++)
			{
				if (_toolParticles[i].originalPrefab == particlePrefabGO)
				{
					return _toolParticles[i];
				}
			}
			GameObject go = Utils.InstantiateAndParent(particlePrefabGO, _transform);
			ToolParticleSystem toolParticle = new ToolParticleSystem(go.GetComponent<ParticleSystem>(), particlePrefabGO);
			_toolParticles.Add(toolParticle);
			
			return toolParticle;
		}
		return null;
	}

	public void LateTick() {

	}
	
	public void ParticleFx(EffectType fxType, Vector3 position) {

		// The particleFx array must be ordered so that the entry at index (int)fxType holds that
		// effect.
		particleFx[(int)fxType].Play(position);
	}

	public void Emit(EffectType fxType, Vector3 position, int count) {
		particleFx[(int)fxType].Emit(position, count);
	}
	
	public void Emit(EffectType fxType, Vector3 position, int count, Color color, float size) {

		particleFx[(int)fxType].Emit(position, count, color, size);
	}
}

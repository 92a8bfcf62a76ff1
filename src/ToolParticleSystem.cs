// A tool's particle system instance, shared per prefab by ParticleEffectsManager.InstantiateToolParticles.
// Emit is throttled to maxEmitCountPerInterval particles per emitInterval seconds.
using UnityEngine;

public class ToolParticleSystem
{
	/// <summary>
	/// Emits are counted in fixed 0.1 s windows, each opened by the first Emit after the previous
	/// window has ended.
	/// </summary>
	const float emitInterval = 0.1f;

	public GameObject originalPrefab;
	public int maxEmitCountPerInterval = int.MaxValue;

	private ParticleSystem _particleSystem;
	private float _intervalStartTime = float.NegativeInfinity;
	private int _emittedInInterval;

	public ToolParticleSystem(ParticleSystem particleSystem, GameObject originalPrefab)
	{
		_particleSystem = particleSystem;
		this.originalPrefab = originalPrefab;
	}

	public bool isPlaying
	{
		get { return _particleSystem.isPlaying; }
	}

	public void Play()
	{
		_particleSystem.Play();
	}

	public void Stop()
	{
		_particleSystem.Stop();
	}

	public void Emit(int count)
	{
		// The window start begins at negative infinity, so the first Emit always opens a window.
		if (Time.time - _intervalStartTime >= emitInterval)
		{
			_intervalStartTime = Time.time;
			_emittedInInterval = 0;
		}

		// Requests over the cap are dropped, not deferred. For example, with a cap of 5 and 3
		// already emitted in this window, Emit(4) emits 2. The default of int.MaxValue leaves Emit
		// uncapped.
		count = Mathf.Min(count, maxEmitCountPerInterval - _emittedInInterval);
		if (count > 0)
		{
			_emittedInInterval += count;
			_particleSystem.Emit(count);
		}
	}

	public void SetPosition(Vector3 position)
	{
		_particleSystem.transform.position = position;
	}

	public Vector3 GetPosition()
	{
		return _particleSystem.transform.position;
	}

	public void SetColor(Color color)
	{
		_particleSystem.startColor = color;
	}
}

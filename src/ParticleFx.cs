/*
 * Keeps a fixed pool of particle system instances cloned from one prefab, and moves and fires them
 * on request. Play steps through the pool when it is called more than once in a frame. It relies
 * on ResetTimesCalled to rewind the call counter and the index. Each Emit overload fires a burst
 * from a single pool member and clamps the requested index into range.
 */
#pragma warning disable 0414
using UnityEngine;
using System;

[Serializable]
public class ParticleFx
{
	
	public EffectType effectType;
	public GameObject prefab;
	public int poolAmount = 1;
    ParticleSystem[] _pool;
	int _index;
	int _timesCalledThisFrame;
	float _originalStartSize;
		
	public void Setup()
	{
        _pool = new ParticleSystem[poolAmount];
		for (int i = 0; i < poolAmount; i++)
        {
			GameObject particleFx = (GameObject)GameObject.Instantiate(prefab, Vector3.zero, prefab.transform.rotation);
            _pool[i] = particleFx.GetComponent<ParticleSystem>();
			_originalStartSize = _pool[i].startSize;
        }
	}
	
    public void Play(Vector3 position) {

		//If we have already called this effect this frame, march to the next pool member
		if (_index < _timesCalledThisFrame) {
			_index = (_index + 1) % _pool.Length;
		}
		_timesCalledThisFrame++;

		ParticleSystem particleFx = _pool[_index];
		particleFx.transform.position = position;
		
		//If we're already playing, don't play again, as that will clear particles
		if (particleFx.isPlaying) return;
		
		particleFx.Play();
    }

	public void Emit(Vector3 position, int count = 1, int poolIndex = 0) {
		poolIndex = Mathf.Clamp(poolIndex, 0, _pool.Length - 1);
		_pool[poolIndex].transform.position = position;
		_pool[poolIndex].Emit(count);
	}

	public void Emit(Vector3 position, int count, Color color, float size) {

		// The colour and the scaled size stay set on slot 0 for later emits. Size multiplies the
		// start size captured in Setup, so 2 doubles it.
		_pool[0].startColor = color;
		_pool[0].startSize = _originalStartSize * size;
		Emit(position, count);
	}

	public void Emit(ParticleSystem.EmitParams emitParameters, int count, int poolIndex = 0) {
		poolIndex = Mathf.Clamp(poolIndex, 0, _pool.Length - 1);
		_pool[poolIndex].Emit(emitParameters, count);
	}

	public void StopPool() {
		for (int i = 0; i < _pool.Length; i++)
		{
			if (_pool[i].isPlaying)
			{
				_pool[i].Stop();
			}
		}
	}

	public int TimesCalledThisFrame() {
		return _timesCalledThisFrame;
	}

	public void ResetTimesCalled() {
		_timesCalledThisFrame = 0;
		_index = 0;
	}
}

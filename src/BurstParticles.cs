/*
 * Emits particles from the attached ParticleSystem in timed bursts when burst intervals are set,
 * and otherwise keeps its continuous emission scaled by the game's speed multiplier. Awake caches
 * the emitter's starting lifetime and rate, so each rescale starts from those values instead of
 * compounding.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(ParticleSystem))]
public class BurstParticles : MonoBehaviour
{
	public List<float> bursts;
	public List<int> amounts;

	float _nextBurstTime = 0.0f;
	int _nextBurst = 0;
	ParticleSystem _emitter;
	float _initialLifeTime;
	float _initialEmissionRate;
	
	void Awake () {
		_emitter = GetComponent<ParticleSystem>();
		_initialLifeTime = _emitter.startLifetime;
		_initialEmissionRate = _emitter.emissionRate;
	}
	
	void Start()
	{
		// Pads amounts to the length of bursts by repeating its first entry, defaulting to 1, so
		// every burst index has an amount.
		if (bursts.Count > 0) {
			if (amounts.Count == 0) {
				amounts.Add(1);
			}
		
			while (amounts.Count < bursts.Count) {
				amounts.Add(amounts[0]);
			}

			_nextBurstTime = The.Game.LevelTime;
		}
	}
	
	void Update()
	{
		if (bursts.Count > 0) {
			if (The.Game.LevelTime >= _nextBurstTime) {
				if (_emitter.enableEmission) {
					// Lifetime shrinks as speed grows, e.g. an initial lifetime of 4 at multiplier
					// 2 gives 2.
					_emitter.startLifetime = _initialLifeTime / The.Game.SpeedMultiplier;
					_emitter.Emit(amounts[_nextBurst]);
				}
				// bursts[i] is the wait after burst i, and the index wraps, so intervals {1, 2}
				// fire at t, t+1, t+3, t+4 and so on.
				_nextBurstTime += bursts[_nextBurst];
				_nextBurst = (_nextBurst + 1) % bursts.Count;
			}
		} else {
			_emitter.startLifetime = _initialLifeTime / The.Game.SpeedMultiplier;
			_emitter.emissionRate = _initialEmissionRate * The.Game.SpeedMultiplier; 
		}
	}
}

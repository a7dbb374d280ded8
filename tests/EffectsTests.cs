/*
 * Checks the particle and texture effects against the game clock. Each test makes a fresh Game and
 * sends Update by hand, the Game's first, so level time has moved when the effect reads it.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class EffectsTests {
	/// <summary>
	/// Fields are set after AddComponent has run Awake, and Start is sent last, so the padding
	/// checked below comes from Start.
	/// </summary>
	static BurstParticles NewEmitter (List<float> bursts, List<int> amounts) {
		GameObject obj = new GameObject("Emitter");
		ParticleSystem emitter = obj.AddComponent<ParticleSystem>();
		emitter.startLifetime = 2.0f;
		emitter.emissionRate = 10.0f;
		BurstParticles particles = obj.AddComponent<BurstParticles>();
		particles.bursts = bursts;
		particles.amounts = amounts;
		obj.SendMessage("Start");
		return particles;
	}

	static void Frames (Game game, BurstParticles particles, int count) {
		for (int i = 0; i < count; i++) {
			game.gameObject.SendMessage("Update");
			particles.gameObject.SendMessage("Update");
		}
	}

	[Fact]
	public void BurstsFollowLevelTimeWithPaddedAmounts () {
		Game game = GameTests.NewGame();
		game.SpeedMultiplier = 2.0f;
		Time.deltaTime = 0.25f;
		BurstParticles particles = NewEmitter(new List<float> { 1.0f, 2.0f, 3.0f }, new List<int> { 4 });
		// One amount for three bursts becomes 4, 4, 4; no amounts for two bursts gives 1, 1.
		Assert.Equal(new[] { 4, 4, 4 }, particles.amounts);
		Assert.Equal(new[] { 1, 1 }, NewEmitter(new List<float> { 1.0f, 1.0f }, new List<int>()).amounts);

		ParticleSystem emitter = particles.GetComponent<ParticleSystem>();
		// Each frame adds 0.25 × 2 = 0.5 level time, so six frames reach 3.0 and pass all three
		// bursts, 3 × 4 = 12; lifetime 2.0 over speed 2 is 1.0.
		Frames(game, particles, 6);
		Assert.Equal(12, emitter.particleCount);
		Assert.Equal(1.0f, emitter.startLifetime);

		emitter.enableEmission = false;
		// With emission off, running on to level time 6.0 adds nothing; two enabled frames, to
		// 7.0, add one burst of 4.
		Frames(game, particles, 6);
		Assert.Equal(12, emitter.particleCount);
		emitter.enableEmission = true;
		Frames(game, particles, 2);
		Assert.Equal(16, emitter.particleCount);
	}

	[Fact]
	public void SteadyEmitterFollowsSpeed () {
		Game game = GameTests.NewGame();
		game.SpeedMultiplier = 2.0f;
		BurstParticles particles = NewEmitter(new List<float>(), new List<int>());
		Frames(game, particles, 1);
		ParticleSystem emitter = particles.GetComponent<ParticleSystem>();
		Assert.Equal(1.0f, emitter.startLifetime);
		Assert.Equal(20.0f, emitter.emissionRate);
	}

	[Fact]
	public void TextureScrollsEachFixedStepUnlessPaused () {
		Game game = GameTests.NewGame();
		GameObject obj = new GameObject("Water");
		Renderer renderer = obj.AddComponent<MeshRenderer>();
		renderer.material = new Material();
		obj.AddComponent<ScrollTexture>().speed = new Vector2(0.25f, 0.5f);
		obj.SendMessage("FixedUpdate");
		obj.SendMessage("FixedUpdate");
		game.Paused = true;
		obj.SendMessage("FixedUpdate");
		Assert.Equal(new Vector2(0.5f, 1.0f), renderer.material.mainTextureOffset);
	}
}

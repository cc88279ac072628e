/*
 * Plays coloured particle bursts at many places at once, using a growing pool of prefab instances
 * with one instance per requested position. PlayEffects stores the positions and rotations, then
 * grows the pool, moves the instances, sets their start colours and fires each burst, in that
 * order. The pool and particleSystems lists are matched by index.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleSystemPool : MonoBehaviour {
	[SerializeField]
	GameObject prefab;
	[SerializeField]
	List<GameObject> pool = new List<GameObject>();
	[SerializeField]
	List<ParticleSystem> particleSystems;
	public static ParticleSystemPool Instance { get; private set; }
	[SerializeField]
	private int burstCount = 20;

	List<Vector3> positions;
	List<Quaternion> rotations;

	void Awake() {
		if (Instance != null && Instance != this) {
			Destroy(this);
		} else {
			Instance = this;
		}
	}

	/// <summary>
	/// Plays a particle system at desired positions, rotations with set modifiers.
	/// </summary>
	public void PlayEffects(List<Vector3> positions, List<Quaternion> rotations, List<float> modifiers, List<Color> colors) {
		this.positions = positions;
		this.rotations = rotations;

		// When either list is null nothing plays, but the stored lists are still replaced.
		if (positions != null && rotations != null)
		{
			UpdatePool();
			UpdatePoolTransforms();
			UpdateParticleSystemColor(colors);
			Play(modifiers);
		}
	}

	private void UpdatePool() {
		if (positions.Count > pool.Count)
		{
			// Only the missing entries are created: for example, 5 positions with a pool of 3
			// instantiate indices 3 and 4. The pool never shrinks.
			for (int i = pool.Count; i < positions.Count; i++)
			{
				pool.Add(Instantiate(prefab, positions[i], rotations[i], transform));
				particleSystems.Add(pool[i].GetComponent<ParticleSystem>());
			}
		}
	}

	private void UpdatePoolTransforms() {
		for (int i = 0; i < positions.Count; i++)
		{
			pool[i].transform.position = positions[i];
			pool[i].transform.rotation = rotations[i];
		}
	}

	private void UpdateParticleSystemColor(List<Color> colors) {
		// Colours are applied by index up to colors.Count, and instances beyond that keep their
		// previous colour.
		for (int i = 0; i < colors.Count; i++)
		{
			var main = particleSystems[i].main;
			main.startColor = colors[i];
		}
	}

	private void Play(List<float> modifiers) {
		// Only the first positions.Count instances play, and extra pooled ones stay idle.
		for (int i = 0; i < positions.Count; i++)
		{
			var emission = particleSystems[i].emission;
			var burst = emission.GetBurst(0);
			// The burst count is burstCount scaled by the modifier at the same index, so 20 * 0.5
			// gives 10. The modifiers list needs at least as many entries as positions.
			burst.count = burstCount * modifiers[i];
			emission.SetBurst(0, burst);
			particleSystems[i].Play();
		}
	}
}

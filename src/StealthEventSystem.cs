/*
 * Holds one shared UnityEvent that scripts raise with a collider, a position and a float to report
 * audible events.
 */
using UnityEngine;
using UnityEngine.Events;

public class StealthEventSystem : MonoBehaviour {
	public static StealthEventSystem Instance { get; private set; }

	public UnityEvent<Collider, Vector3, float> OnAudibleEvent;

	void Awake() {
		if (Instance != null && Instance != this) {
			Destroy(this);
		} else {
			Instance = this;
		}
	}
}

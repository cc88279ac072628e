/*
 * Plays timed gamepad rumble through one shared instance. PlayEvent resumes haptics if they are
 * paused, sets both motor speeds from the event and starts a countdown. Update then subtracts
 * unscaled frame time and pauses haptics once the countdown reaches zero. The paused flag only
 * changes while a gamepad is connected, so with none attached the countdown never runs.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class GlobalHapticsManager : MonoBehaviour {
	public static GlobalHapticsManager Instance { get; private set; }

	[SerializeField]
	private bool paused = true;

	/// <summary>
	/// The x of speed drives the low-frequency motor and y the high one, so RUMBLE presets feed
	/// only the low motor and BURST presets only the high one; ShortFullOut sets both to 1 for 0.25
	/// s.
	/// </summary>
	public class HapticsEvent {
		public Vector2 speed;
		public float duration;
		public static Vector2 RUMBLE = Vector2.right;
		public static Vector2 BURST = Vector2.up;
		public const float SHORT = 0.25f;
		public const float LONG = 1f;
		public const float WEAK = 0.25f;
		public const float MEDIUM = 0.5f;
		public const float STRONG = 1f;

		public static HapticsEvent ShortStrongBurst = new HapticsEvent(BURST * STRONG, SHORT);
		public static HapticsEvent ShortMediumBurst = new HapticsEvent(BURST * MEDIUM, SHORT);
		public static HapticsEvent ShortWeakBurst = new HapticsEvent(BURST * WEAK, SHORT);
		public static HapticsEvent LongStrongRumble = new HapticsEvent(RUMBLE * STRONG, LONG);
		public static HapticsEvent LongMediumRumble = new HapticsEvent(RUMBLE * MEDIUM, LONG);
		public static HapticsEvent LongWeakRumble = new HapticsEvent(RUMBLE * WEAK, LONG);
		public static HapticsEvent ShortFullOut = new HapticsEvent(RUMBLE * STRONG + BURST * STRONG, SHORT);

		public HapticsEvent(Vector2 speed, float duration) {
			this.speed = speed;
			this.duration = duration;
		}
	}

	[Header("Debug")]
	[SerializeField]
	private float timer;
	public HapticsEvent eventPlaying;

	void Awake() {
		// A second copy removes only this component, not its GameObject, and the first stays as
		// Instance.
		if (Instance != null && Instance != this) {
			Destroy(this);
		} else {
			Instance = this;
		}
	}

	public void PlayEvent(HapticsEvent hapticsEvent) {
		eventPlaying = hapticsEvent;
		if (paused)
			ResumeHaptics();
		if (Gamepad.current != null) {
			Gamepad.current.SetMotorSpeeds(hapticsEvent.speed.x, hapticsEvent.speed.y);
		}
		// Restarting the timer here means a new event replaces the one playing rather than
		// queueing after it.
		timer = hapticsEvent.duration;
		if (GameManager.Instance.Debug) {
			Debug.Log("Haptics Event Started!");
			Debug.Log($"Motor speeds, Low: {hapticsEvent.speed.x} Hi: {hapticsEvent.speed.y}");
		}
	}

	// Update is called once per frame
	void Update() {
		if (!paused) {
			if (timer > 0) {
				// Unscaled time keeps the countdown running while Time.timeScale is 0.
				timer -= Time.unscaledDeltaTime;
			} else {
				if (!paused)
					PauseHaptics();
			}
		}
	}

	public void PauseHaptics() {
		if (Gamepad.current != null) {
			Gamepad.current.PauseHaptics();
			paused = true;
			if (GameManager.Instance.Debug)
				Debug.Log("Haptics paused!");
		}
	}
	public void ResumeHaptics() {
		if (Gamepad.current != null) {
			Gamepad.current.ResumeHaptics();
			paused = false;
			if (GameManager.Instance.Debug)
				Debug.Log("Haptics resumed!");
		}
	}
}

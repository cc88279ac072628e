/*
 * Gives other scripts one shared access point to the sniper's laser and dialog components. Dialog
 * calls are passed straight on, and the laser is shown or hidden by toggling its line renderer.
 */
using System.Collections.Generic;
using UnityEngine;

public class Sniper : MonoBehaviour {
	public static Sniper Instance { get; private set; }
	public SniperLaser laser;
	public SniperDialog dialog;

	void Awake() {
		if (Instance != null && Instance != this) {
			Destroy(this);
		} else {
			Instance = this;
		}
	}

	public void ShowDialog(Dialog tip) {
		dialog.ShowDialog(tip);
	}

	public void ShowDialogs(List<Dialog> tips) {
		dialog.ShowDialogs(tips);
	}

	public void InterruptDialog() {
		dialog.InterruptDialog();
	}

	public void UpdateLaser(Vector3 newSniperPos, Vector3 newSniperTargetPos) {
		laser.UpdateSniperPosition(newSniperPos);
		laser.UpdateSniperTargetPosition(newSniperTargetPos);
	}

	public void ShowLaser() {
		laser.lr.enabled = true;
	}

	public void HideLaser(float delay) {
		if (delay > 0) {
			// Invoke finds the method by its name string, so renaming HideLaserImmediate stops
			// delayed hiding. A delay of 0 or less hides the laser at once.
			Invoke("HideLaserImmediate", delay);
		} else {
			HideLaserImmediate();
		}
	}

	void HideLaserImmediate() {
		laser.lr.enabled = false;
	}
}

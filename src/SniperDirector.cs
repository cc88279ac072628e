/*
 * Runs one sniper sequence each time its GameObject is enabled. It aims the shared Sniper laser
 * from its first child to its second, shows the laser after an optional delay and plays its dialog
 * list. It then fires onDialogEnded one second after the summed dialog durations. Disabling it
 * cancels the pending calls, hides the laser and interrupts the dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SniperDirector : MonoBehaviour {
	[SerializeField]
	bool showLaser = true;
	[SerializeField]
	float laserShowDelay = 1.0f;
	[SerializeField]
	bool hideLaserOnDialogEnd;
	[SerializeField]
	float laserHideDelay;

	Transform sniperPosition;
	Transform sniperTarget;
	[SerializeField]
	List<Dialog> dialogs;
	[SerializeField]
	UnityEvent onDialogEnded;

	[Header("Fetch from DialogManager")]
	[SerializeField]
	string dialogID;

	void Awake() {
		// Both children are needed; with fewer than two, the laser keeps its last positions.
		if (transform.childCount > 1)
		{
			sniperPosition = transform.GetChild(0);
			sniperTarget = transform.GetChild(1);
		}
	}

	void OnEnable() {
		if (sniperPosition && sniperTarget)
		{
			Sniper.Instance.UpdateLaser(sniperPosition.position, sniperTarget.position);
		}
		if (showLaser)
		{
			if (laserShowDelay > 0)
			{
				Sniper.Instance.Invoke("ShowLaser", laserShowDelay);
			} else
			{
				Sniper.Instance.ShowLaser();
			}
		}
		if (dialogs.Count > 0)
		{
			Sniper.Instance.ShowDialogs(dialogs);
		}
		float totalDialogDuration = 0;
		for (int i = 0; i < dialogs.Count; i++)
		{
			totalDialogDuration += dialogs[i].duration;
		}
		// For example, three dialogs of 5 s each schedule OnDialogEnd at 16 s, and with no dialogs
		// it fires after 1 s.
		Invoke("OnDialogEnd", totalDialogDuration + 1);
	}

	public void FetchDialogsFromManager() {
		if (DialogManager.dialogData.ContainsKey(dialogID))
		{
			string[] dialogList = DialogManager.GetDialogs(dialogID);
			// Fetched lines replace the whole existing list, including any entries set in the
			// Inspector.
			dialogs.Clear();
			for (int i = 0; i < dialogList.Length; i++)
			{
				dialogs.Add(new Dialog(dialogList[i], 5, false));
			}
		}
		else
		{
			Debug.LogWarning("Dialog not found!");
		}
	}

	public void OnDialogEnd() {
		if (hideLaserOnDialogEnd)
			Sniper.Instance.HideLaser(laserHideDelay);
		onDialogEnded.Invoke();
	}

	void OnDisable() {
		// The delayed ShowLaser was scheduled on the Sniper, so it has to be cancelled there.
		Sniper.Instance.CancelInvoke("ShowLaser");
		CancelInvoke("OnDialogEnd");
		Sniper.Instance.HideLaser(laserHideDelay);
		Sniper.Instance.InterruptDialog();
	}
}

/*
 * Shows queued radio messages one at a time, keeps a saved history of every message, and shows
 * that history while the game is paused. ShowDialog and ShowDialogs enqueue messages and append
 * them to the history. Each append saves the history, adds one UI row per message and resizes the
 * scroll area. Update counts the current message's timer down and calls ShowNextDialog when it
 * ends. The right shoulder or middle mouse button can also skip ahead. InterruptDialog empties the
 * queue and, if a message was on screen, queues a short interrupted line with its own sound.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.Linq;
using PlatformerSaveSystem;
using PlatformerCameraController;
using PlatformerCharacter;

public class SniperDialog : MonoBehaviour
{
    private Queue<Dialog> dialogQueue = new Queue<Dialog>();
    private List<string> dialogHistory = new List<string>();
    /// <summary>
    /// Seconds left for the message on screen; zero or less means the next queued message may be
    /// shown.
    /// </summary>
    private float timer;

    [SerializeField] private GameObject dialogParentObject, dialogObject;
    [SerializeField] private TextMeshProUGUI dialogText;
    [SerializeField] private AudioClip messageReceivedSound, interruptedSound;

    [Header("Dialog History")]
    [SerializeField] private RectTransform dialogHistoryContainer;
    [SerializeField] private GameObject dialogPrefab;
    [SerializeField] private RectTransform dialogHistoryHolder;
    [SerializeField] private GamepadScrollView historyScrollView;

    private bool interruptedSoundPlaying;
    private float skipCooldownTimer;

    private void Awake()
    {
        // Replaces the empty list with the saved history and builds one row per stored line.
        dialogHistory = SaveSystem.LoadDialogHistory();
        UpdateUITexts(dialogHistory);
        UpdateUISize();
    }

    public void ShowDialog(Dialog dialog)
    {
        dialogQueue.Enqueue(dialog);

        AddDialogToHistory(dialog);
    }

    public void ShowDialogs(List<Dialog> dialogs)
    {
        for (int i = 0; i < dialogs.Count; i++)
        {
            dialogQueue.Enqueue(dialogs[i]);
        }

        AddDialogsToHistory(dialogs);
    }

    public void InterruptDialog()
    {
        // Messages cut off here stay in the history, since they were recorded when queued.
        dialogQueue.Clear();

        // Only a message still on screen gets the interrupted reply. Resetting timer afterwards
        // lets the next Update show that reply at once.
        if (timer > 0)
        {
            ShowDialog(new Dialog(DialogManager.GetRandomDialog(DialogManager.Instance.sniperInterruptedID), 2f, false));

            if (interruptedSound)
            {
                AudioSourcePool.Instance.PlaySound2D(interruptedSound, 0.4f, 1);
                interruptedSoundPlaying = true;
            }
        }

        timer = 0f;
    }

    private void Update()
    {
        UpdateCooldownTimers();
    }

    private void UpdateCooldownTimers()
    {
        // While paused, the history panel is shown, the live message is hidden and no timer
        // advances.
        if (Time.timeScale == 0)
        {
            dialogParentObject.SetActive(true);
            dialogObject.SetActive(false);
            dialogHistoryContainer.gameObject.SetActive(true);
            return;
        }

        dialogHistoryContainer.gameObject.SetActive(false);
        dialogObject.SetActive(true);

        if (timer > 0)
        {
            timer -= Time.deltaTime;
        }
        else if (dialogQueue.Count > 0)
        {
            ShowNextDialog();
        }
        else
        {
            dialogParentObject.SetActive(false);
        }

        if (skipCooldownTimer > 0)
        {
            skipCooldownTimer -= Time.deltaTime;
        }
        else
        {
            if (dialogParentObject.activeSelf)
            {
                // Holding a skip button advances one message every 0.25 s, because of the cooldown
                // set below.
                if ((UnityEngine.InputSystem.Gamepad.current != null && UnityEngine.InputSystem.Gamepad.current.rightShoulder.isPressed)
                    || (UnityEngine.InputSystem.Mouse.current != null && UnityEngine.InputSystem.Mouse.current.middleButton.isPressed))
                {
                    ShowNextDialog();
                    skipCooldownTimer = 0.25f;
                }
            }
        }
    }

    /// <summary>
    /// The shown message stays at the head of the queue and is only dequeued on the next call, by
    /// matching its text. Queue [A]: the first call shows A, and the call after it ends removes A
    /// and sets timer to 0. Because the match is by text, a queued entry whose text equals what is
    /// already on screen is dequeued by this call rather than shown.
    /// </summary>
    public void ShowNextDialog()
    {
        if (dialogQueue.Count > 0 && dialogText.text == dialogQueue.First().text)
        {
            dialogQueue.Dequeue();
        }

        if (dialogQueue.Count > 0)
        {
            timer = dialogQueue.First().duration;
            dialogText.text = dialogQueue.First().text;
            dialogParentObject.SetActive(true);

            // After an interrupt, the reply's own sound is already playing, so the received sound
            // is skipped once and the flag is cleared.
            if (messageReceivedSound && !interruptedSoundPlaying)
            {
                AudioSourcePool.Instance.PlaySound2D(messageReceivedSound, 0.25f, 1);
            }
            else if (interruptedSoundPlaying)
            {
                interruptedSoundPlaying = false;
            }
        }
        else
        {
            timer = 0f;
        }
    }

    private void AddDialogsToHistory(List<Dialog> dialogs)
    {
        for (int i = 0; i < dialogs.Count; i++)
        {
            dialogHistory.Add(dialogs[i].text);
        }

        SaveSystem.SaveDialogHistory(dialogHistory);
        UpdateUITexts(dialogs);
        UpdateUISize();
    }

    private void AddDialogToHistory(Dialog dialog)
    {
        dialogHistory.Add(dialog.text);

        SaveSystem.SaveDialogHistory(dialogHistory);
        UpdateUITexts(dialog);
        UpdateUISize();
    }

    private void UpdateUISize()
    {
        // Each entry gets 190 units, and the scroll position resets to the top on every add. With
        // 4 entries, the height is 760, the maximum 380 and the minimum -155.
        dialogHistoryHolder.sizeDelta = new Vector2(dialogHistoryHolder.sizeDelta.x, 190 * dialogHistory.Count);

        historyScrollView.maxVerticalPosition = dialogHistoryHolder.sizeDelta.y / 2;
        historyScrollView.minVerticalPosition = -dialogHistoryHolder.sizeDelta.y / 2 + 225f;
        historyScrollView.currPos = historyScrollView.maxVerticalPosition;
        dialogHistoryHolder.anchoredPosition = new Vector2(0, dialogHistoryHolder.sizeDelta.y / 2);
    }

    /// <summary>
    /// Each overload instantiates one history row per text under the holder.
    /// </summary>
    private void UpdateUITexts(List<Dialog> dialogs)
    {
        for (int i = 0; i < dialogs.Count; i++)
        {
            GameObject newDialog = Instantiate(dialogPrefab, dialogHistoryHolder.transform);
            newDialog.GetComponentInChildren<TextMeshProUGUI>().text = dialogs[i].text;
        }
    }

    private void UpdateUITexts(List<string> dialogs)
    {
        for (int i = 0; i < dialogs.Count; i++)
        {
            GameObject newDialog = Instantiate(dialogPrefab, dialogHistoryHolder.transform);
            newDialog.GetComponentInChildren<TextMeshProUGUI>().text = dialogs[i];
        }
    }

    private void UpdateUITexts(Dialog dialog)
    {
        GameObject newDialog = Instantiate(dialogPrefab, dialogHistoryHolder.transform);
        newDialog.GetComponentInChildren<TextMeshProUGUI>().text = dialog.text;
    }
}

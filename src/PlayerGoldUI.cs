/*
 * Displays the player's gold, fading in on each change and out after a delay. Start subscribes
 * UpdateGoldUI to the player's onGoldUpdated event and shows the current total. Gains are held in
 * a buffer shown as a prefix, so gaining 5 from 100 reads "5+100". After half of
 * visibleForDuration without a new gain, the buffer drains by one per frame ("4+101", "3+102" ...)
 * until the text reads "105".
 */
using PlatformerCharacter;
using System.Collections;
using System.Collections.Generic;

using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class PlayerGoldUI : MonoBehaviour
{
    [SerializeField] private float visibleForDuration = 5f;
    [SerializeField] private float fadingDuration = 0.5f;

    private float visibleTime;
    private CharacterEffects characterEffects;
    private CharacterCollectables characterCollectables;

    private TextMeshProUGUI goldText;
    private CanvasGroup cg;

    private float bufferTimer;
    private int buffer;

    private void Start()
    {
        characterEffects = GameManager.Instance.Player.GetComponent<CharacterEffects>();
        characterCollectables = characterEffects.GetComponent<CharacterCollectables>();
        characterEffects.onGoldUpdated.AddListener(UpdateGoldUI);

        goldText = GetComponentInChildren<TextMeshProUGUI>();
        cg = GetComponent<CanvasGroup>();

        InitializeGoldUI();
    }

    private void Update()
    {
        if (visibleTime > 0)
        {
            visibleTime -= Time.deltaTime;
        }
        else if (cg.alpha == 1)
        {
            StopAllCoroutines();
            StartCoroutine(FadeOut());
        }

        BufferTimer();
    }

    private void InitializeGoldUI()
    {
        goldText.text = characterCollectables.gold.ToString();
        visibleTime = visibleForDuration;
    }

    private void BufferTimer()
    {
        // Each new gain restarts this delay, so draining waits until gains stop arriving.
        if(bufferTimer >= 0)
        {
            bufferTimer -= Time.deltaTime;
        }
        else
        {
            if(buffer != 0)
            {
                buffer--;
                // Passing 0 redraws the text with the smaller buffer and keeps the panel up for
                // half the visible duration.
                UpdateGoldUI(0);
            }
        }
    }

    private void UpdateGoldUI(int goldDifference)
    {
        // Zero or negative differences leave the buffer unchanged; they only refresh the text and
        // set the shorter visible time.
        if (goldDifference > 0)
        {
            buffer += goldDifference;
            visibleTime = visibleForDuration;
            bufferTimer = visibleForDuration / 2;
        }
        else
        {
            visibleTime = visibleForDuration / 2;
        }

        // Shows gold minus buffer, so the prefix plus the shown total always equals the real gold.
        goldText.text = (buffer > 0 ? buffer.ToString() + "+" : "") + (characterCollectables.gold - buffer).ToString();

        StopAllCoroutines();
        StartCoroutine(FadeIn());
    }

    public void Reveal(float duration)
    {
        visibleTime = duration;
        StopAllCoroutines();
        StartCoroutine(FadeIn());
    }

    public IEnumerator FadeIn()
    {
        float time = cg.alpha * fadingDuration;

        while (time < fadingDuration)
        {
            time += Time.deltaTime;
            cg.alpha = time / fadingDuration;
            yield return null;
        }

        cg.alpha = 1;
    }

    public IEnumerator FadeOut()
    {
        float time = cg.alpha * fadingDuration;

        while (time > 0)
        {
            time -= Time.deltaTime;
            cg.alpha = time / fadingDuration;
            yield return null;
        }

        cg.alpha = 0;
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The host's part of the animator: a trigger starts its clip, and the clip's animation events reach
/// the object's components after their times; walking sends OnStep every stepInterval.
/// </summary>
public class AnimationClips : MonoBehaviour
{
    [Serializable]
    public class ClipEvent
    {
        public string trigger;
        public float time;
        public string message;

        public ClipEvent(string trigger, float time, string message)
        {
            this.trigger = trigger;
            this.time = time;
            this.message = message;
        }
    }

    public List<ClipEvent> events;
    [SerializeField] private string groundedParameter = "";
    [SerializeField] private float stepInterval = 0.4f;

    private Animator animator;
    private float stepTimer;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    private void LateUpdate()
    {
        foreach (var trigger in events.Select(e => e.trigger).Distinct().ToArray())
        {
            int id = Animator.StringToHash(trigger);
            if (!animator.GetBool(id))
                continue;
            animator.ResetTrigger(id);
            foreach (var clipEvent in events.Where(e => e.trigger == trigger))
                StartCoroutine(Fire(clipEvent));
        }

        bool walking = animator.GetFloat(Animator.StringToHash("Speed")) > 0.1f &&
            (string.IsNullOrEmpty(groundedParameter) || animator.GetBool(Animator.StringToHash(groundedParameter)));
        stepTimer -= Time.deltaTime;
        if (walking && stepTimer <= 0)
        {
            stepTimer = stepInterval;
            SendMessage("OnStep");
        }
    }

    private IEnumerator Fire(ClipEvent clipEvent)
    {
        yield return new WaitForSeconds(clipEvent.time);
        // The death clip cuts a playing clip short: its later events never come.
        if (!animator.GetBool(Animator.StringToHash("Dead")))
            SendMessage(clipEvent.message);
    }
}

/// <summary>
/// The host's part of the particle simulation: emitted gold flies to the player and reaches it after
/// flightTime, a few particles a frame.
/// </summary>
public class GoldFlight : MonoBehaviour
{
    [SerializeField] private float flightTime = 0.5f;
    [SerializeField] private int particlesPerFrame = 5;

    private float flying;

    private void Update()
    {
        var particles = GetComponent<ParticleSystem>();
        var player = GameObject.FindGameObjectWithTag("Player");
        if (particles.particleCount == 0 || !player)
        {
            flying = 0;
            return;
        }
        flying += Time.deltaTime;
        if (flying >= flightTime)
            particles.DeliverCollisions(player, particlesPerFrame);
    }
}

/// <summary>The moving platform's animation clip: back and forth along z.</summary>
public class PlatformAnimation : MonoBehaviour
{
    [SerializeField] private float amplitude = 3f;
    [SerializeField] private float period = 6f;

    private Vector3 start;

    private void Awake()
    {
        start = transform.localPosition;
    }

    private void Update()
    {
        transform.localPosition = start + Vector3.forward * (amplitude * Mathf.Sin(Time.time * 2 * Mathf.PI / period));
    }
}

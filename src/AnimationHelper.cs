/*
 * Wraps the required Animation component: Play starts its default clip, pausing sets every
 * animation state's speed to 0, and resuming sets every speed back to exactly 1.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class AnimationHelper : MonoBehaviour
{
    private Animation anim;

    private void Awake()
    {
        anim = GetComponent<Animation>();
    }

    public void Play()
    {
        anim.Play();
    }

    public void PauseAnimations()
    {
        foreach (AnimationState state in anim)
        {
            state.speed = 0;
        }
    }

    public void ResumeAnimations()
    {
        foreach (AnimationState state in anim)
        {
            state.speed = 1;
        }
    }
}

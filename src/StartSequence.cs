/*
 * Plays an opening glide: from Start until Stop is called, the player's controls are disabled.
 * Each frame its input is set to parachute while moving forward, turned toward the target. Stop
 * hands control back by re-enabling controls and clearing those inputs.
 */
using UnityEngine;
using StarterAssets;
using PlatformerCharacter;

public class StartSequence : MonoBehaviour
{
    [SerializeField] private Transform target;
    [SerializeField] private float fadingDuration = 2.5f;

    private PlatformerCharacterController controller;
    private bool stopped;

    private void Start()
    {
        // Needs GameManager.Instance.Player to exist when Start runs.
        controller = GameManager.Instance.Player.GetComponent<PlatformerCharacterController>();
        controller.GetComponent<StarterAssetsInputs>().characterControlsDisabled = true;

        GetComponent<PlatformerSaveSystem.PersistentObject>().OnDestroyed();
    }

    private void Update()
    {
        if(!stopped)
        {
            GlideTowardsTarget();
        }
    }

    private void GlideTowardsTarget()
    {
        controller.input.parachute = 1f;
        controller.input.move = Vector2.up;

        Vector3 targetRotation = Quaternion.LookRotation(target.position - controller.transform.position).eulerAngles;
        // Only the yaw changes; the player's pitch and roll are kept.
        controller.transform.eulerAngles = new Vector3(controller.transform.eulerAngles.x, targetRotation.y, controller.transform.eulerAngles.z);
    }

    public void Stop()
    {
        controller.GetComponent<StarterAssetsInputs>().characterControlsDisabled = false;

        controller.input.parachute = 0f;
        controller.input.move = Vector2.zero;

        stopped = true;
    }
}

/*
 * Draws a sniper's laser as a two-point LineRenderer. Its end drifts toward a target point,
 * wobbles with Perlin noise and stops at the first Default-layer surface. AskForLaser plays the
 * next sniper response line; when TryGetDialogInOrder returns false, it schedules ShowLaser for
 * when that line ends. ShowLaser starts a countdown that keeps the line visible, and when it runs
 * out the line hides and asking is allowed again.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class SniperLaser : MonoBehaviour
{
    /// <summary>
    /// Markers read from the first and second child; their positions are copied into the public
    /// fields only when AskForLaser runs.
    /// </summary>
    private Transform sniperPositionTransform;
    private Transform sniperTargetTransform;

    public Vector3 sniperPosition;
    public Vector3 sniperTargetPosition;

    public LineRenderer lr;

    [SerializeField, Range(0, 1)] private float width = 0.1f;

    [Header("Noise Settings")]
    [SerializeField] private float strength = 1f;
    [SerializeField] private Vector3 scales = Vector3.one;
    [SerializeField] private Vector3 offsets = Vector3.zero;
    [SerializeField] private Vector3 frequencies = Vector3.one;

    private Vector3 currentTarget;
    private Vector3 vel;

    /// <summary>
    /// Orientation of the laser
    /// </summary>
    [SerializeField] private float horizontalRotation;
    [SerializeField] private float verticalRotation;

    /// <summary>
    /// Starts true with timer at 0, so the first LaserTimer call hides the line and sets
    /// canAskForLaser.
    /// </summary>
    private bool showing = true;

    public bool canAskForLaser;
    private float timer;

    void Start()
    {
        // first child position, second child target position
        sniperPositionTransform = this.transform.GetChild(0);
        sniperTargetTransform = this.transform.GetChild(1);

        UpdateLineRendererPositions(sniperPositionTransform.position, sniperTargetTransform.position);
    }

    private void OnValidate()
    {
        // first child position, second child target position
        sniperPositionTransform = this.transform.GetChild(0);
        sniperTargetTransform = this.transform.GetChild(1);

        // Runs before the width assignment, so lr is fetched there if it is still unset.
        UpdateLineRendererPositions(sniperPositionTransform.position, sniperTargetTransform.position);

        // width keyframe
        lr.widthCurve = new AnimationCurve(new Keyframe(0, width));

        // horizontalRotation is applied around Y and verticalRotation around Z.
        this.transform.eulerAngles = new Vector3(0, horizontalRotation, verticalRotation);
    }

    // Update is called once per frame
    void Update()
    {
        // go towards target position from old target position
        Vector3 targetPosForMotion = Vector3.SmoothDamp(currentTarget, sniperTargetPosition, ref vel, 1);
        currentTarget = targetPosForMotion;
        // noise
        targetPosForMotion = (targetPosForMotion +
                                Vector3.right * (Mathf.PerlinNoise(Time.time * frequencies.x + offsets.x, 0) * scales.x) * strength +
                                Vector3.up * (Mathf.PerlinNoise(Time.time * frequencies.y + offsets.y, 0) * scales.y) * strength +
                                Vector3.forward * (Mathf.PerlinNoise(Time.time * frequencies.z + offsets.z, 0) * scales.z) * strength
                              ) - Vector3.one * strength * 0.5f;

        RaycastHit hit;
        // Casts from the stored sniper position toward the noisy point, up to 1000 units, ignoring
        // triggers; on a hit the beam ends at the surface.
        if (Physics.Raycast(sniperPosition, (targetPosForMotion - sniperPosition).normalized, out hit, 1000, LayerMask.GetMask("Default"), QueryTriggerInteraction.Ignore))
        {
            targetPosForMotion = hit.point;
        }

        UpdateLineRendererPositions(sniperPosition, targetPosForMotion);
        LaserTimer();
    }

    public bool CanAskForLaser
    {
        set { canAskForLaser = value; }
    }

    public void AskForLaser()
    {
        if (canAskForLaser)
        {
            bool hasDialogFullyPlayed = DialogManager.TryGetDialogInOrder(DialogManager.Instance.sniperResponseID, out string dialog);
            if (dialog != null)
            {
                // The same random 3 to 6 seconds sets both the dialog display time and the laser
                // delay, so the laser appears as the line finishes.
                float dialogDuration = Random.Range(3f, 6f);
                UpdateSniperPosition(sniperPositionTransform.position);
                UpdateSniperTargetPosition(sniperTargetTransform.position);
                if (!hasDialogFullyPlayed)
                {
                    Invoke("ShowLaser", dialogDuration);
                }
                Sniper.Instance.ShowDialog(new Dialog(dialog, dialogDuration));
                // Blocks further asks until LaserTimer hides the laser again.
                canAskForLaser = false;
            }
        }
    }

    void ShowLaser()
    {
        // Integer overload of Random.Range, so the laser stays for a whole 5 to 9 seconds.
        timer = Random.Range(5, 10);
    }

    void LaserTimer()
    {
        if (timer > 0)
        {
            timer -= Time.deltaTime;

            if (!showing)
            {
                lr.enabled = true;
            }
            showing = true;
        }
        else
        {
            if (showing)
            {
                lr.enabled = false;
                showing = false;
                canAskForLaser = true;
            }
        }
    }

    private void UpdateLineRendererPositions(Vector3 sniperPosition, Vector3 targetPosition)
    {
        if (!lr)
        {
            lr = GetComponent<LineRenderer>();
        }
        Vector3[] positions = new[] { sniperPosition, targetPosition };
        lr.SetPositions(positions);
    }

    public void UpdateSniperPosition(Vector3 newSniperPosition)
    {
        sniperPosition = newSniperPosition;
    }

    public void UpdateSniperTargetPosition(Vector3 newSniperTargetPosition)
    {
        sniperTargetPosition = newSniperTargetPosition;
    }
}

/*
 * Each frame, turns mouse motion into yaw and clamped pitch and places the camera at a fixed
 * distance around the target, aligned to the target's up direction.
 */
using UnityEngine;

namespace DorlaBex.ScivoloCharacterControllerDemo
{
public class OrbitingCamera : MonoBehaviour
{
    public Transform target;
    
    public float distance = 5.0f;
    public float sensitivity = 100f;
    public float verticalOffset;

    /// <summary>
    /// Pitch in degrees. It starts at 20, so the camera begins looking slightly down.
    /// </summary>
    float xRot = 20;
    float yRot;
    
    void Start()
    {
    }

    void LateUpdate()
    {
        yRot += Input.GetAxis("Mouse X") * sensitivity * Time.deltaTime;
        xRot -= Input.GetAxis("Mouse Y") * sensitivity * Time.deltaTime;

        // Limits pitch to between level (0°) and steeply down (75°), so the camera cannot flip
        // over the target.
        xRot = Mathf.Clamp(xRot, 0, 75);
        
        // When the camera is parented, the orbit uses the parent's rotation as its frame.
        // Otherwise it uses the rotation that maps world up onto the target's up.
        var upRot = transform.parent != null ? 
            transform.parent.rotation
            : Quaternion.FromToRotation(Vector3.up, target.up);
        var worldRot = upRot * Quaternion.Euler(xRot, yRot, 0);
        
        // Pushes the camera back along its own view axis. With distance 5, it sits 5 units behind
        // the point it looks at.
        var offset = worldRot * new Vector3(0, 0, -distance);
        
        
        transform.SetPositionAndRotation(target.TransformPoint(0,verticalOffset,0) + offset, worldRot);
    }
}
}

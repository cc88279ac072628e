/*
 * In LateUpdate, after every Update has moved things, applies pending transform changes to the
 * physics scene.
 */
using UnityEngine;

namespace DorlaBex.ScivoloCharacterControllerDemo
{
public class TransformsSyncher : MonoBehaviour
{
    void LateUpdate()
    {
        Physics.SyncTransforms();
    }
}
}

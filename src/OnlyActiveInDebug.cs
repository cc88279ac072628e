/*
 * Turns its GameObject off on enable unless GameManager's Debug flag is set.
 */
using UnityEngine;

public class OnlyActiveInDebug : MonoBehaviour
{
    private void OnEnable()
    {
        if (!GameManager.Instance.Debug)
            gameObject.SetActive(false);
    }
}

/*
 * Raises the inspector-assigned onEnable and onDisable UnityEvents whenever this component is
 * enabled or disabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class SendActivationMessages : MonoBehaviour
{
    [SerializeField] private UnityEvent onEnable;
    [SerializeField] private UnityEvent onDisable;

    private void OnEnable()
    {
        onEnable.Invoke();
    }

    private void OnDisable()
    {
        onDisable.Invoke();
    }
}

using PlatformerCharacter;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A level goal the player completes by interacting with it inside its trigger.
/// </summary>
public class Objective : MonoBehaviour
{
    public enum ObjectiveType
    {
        SimpleInteractable,
        ItemGiveInteractable,
        ItemAsConditionInteractable
    }

    [Header("Objective")]
    public ObjectiveType objectiveType;
    public bool includeInUI = true;

    [Header("Read Only")]
    public bool completed;

    [Header("Events")]
    public UnityEvent<Objective> onCompletion = new UnityEvent<Objective>();

    public virtual void Interact(Character player)
    {
        if (Condition())
        {
            Complete();
        }
    }

    /// <summary>
    /// Whether the objective can be completed now; showTip lets a failing check explain itself.
    /// </summary>
    public virtual bool Condition(bool showTip = true)
    {
        return true;
    }

    /// <summary>
    /// Completes the objective once; later calls do nothing.
    /// </summary>
    public void Complete()
    {
        if (completed)
        {
            return;
        }

        completed = true;
        if (GameManager.Instance.Debug)
        {
            Debug.Log($"{name} objective completed!");
        }
        onCompletion.Invoke(this);
    }

    private void OnTriggerEnter(Collider other)
    {
        OfferTo(other);
    }

    private void OnTriggerStay(Collider other)
    {
        OfferTo(other);
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player") && other.TryGetComponent(out Character character) && character.interactableObjective == this)
        {
            character.interactableObjective = null;
        }
    }

    /// <summary>
    /// Makes this the player's objective to interact with while it is not completed, and takes it
    /// back once it is.
    /// </summary>
    private void OfferTo(Collider other)
    {
        if (!other.CompareTag("Player") || !other.TryGetComponent(out Character character))
        {
            return;
        }

        if (!completed)
        {
            character.interactableObjective = this;
        }
        else if (character.interactableObjective == this)
        {
            character.interactableObjective = null;
        }
    }
}

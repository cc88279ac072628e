/*
 * An Objective that a Character interacts with, behaving according to objectiveType. The give type
 * moves this object's slot item into the player's slot and completes on success. The condition
 * type moves the player's item into this slot, then completes only if Condition finds the required
 * item name in either slot. The simple type completes at once. Condition shows a tip when it fails
 * unless showTip is false, and returns true for every other type.
 */
using System;
using InteractableItemSystem;
using PlatformerCharacter;
using ScreenTipSystem;
using UnityEngine;

namespace PlatformerPrototype {
    [RequireComponent(typeof(BoxCollider))]
    public class InteractableObjective : Objective
    {
        [Header("Item to give / Item as condition")]
        public InteractableItem interactableItem;
        private InteractableItemSlot itemSlot;
        [Header("Tips")]
        [SerializeField] private Tip conditionNotTrueTip;
        private void Start(){
            // Leaves itemSlot null if this object has no InteractableItemSlot; the give and
            // condition types depend on one.
            TryGetComponent(out itemSlot);
        }
        public override void Interact(Character player){
            switch (objectiveType){
                case ObjectiveType.ItemGiveInteractable:
                    if (player.itemSlot.PlaceItemInSlot(ref itemSlot)){
                        Complete();
                    }
                    break;
                case ObjectiveType.ItemAsConditionInteractable:
                    // The move result is ignored and the condition is checked either way, so an
                    // item placed here on an earlier interaction still lets the objective
                    // complete.
                    itemSlot.PlaceItemInSlot(ref player.itemSlot);
                    var condition = Condition();
                    if (GameManager.Instance.Debug){
                        Debug.Log($"{name} interacted with! Condition: {condition}");
                    }
                    if (condition){
                        Complete();
                    }
                    break;
                case ObjectiveType.SimpleInteractable:
                    Complete();
                    break;
            }
        }

        public override bool Condition(bool showTip = true) {
            if (objectiveType.Equals(ObjectiveType.ItemAsConditionInteractable)){
                // Reads the player's slot through GameManager, so the item still counts while the
                // player is holding it.
                var playerItemSlot = GameManager.Instance.Player.GetComponent<InteractableItemSlot>();
                
                if ((itemSlot.CurrentSlotItem != null && itemSlot.CurrentSlotItem.ItemName.Equals(interactableItem.ItemName)) || 
                    (playerItemSlot.CurrentSlotItem != null) && playerItemSlot.CurrentSlotItem.ItemName.Equals(interactableItem.ItemName)){
                    return true;
                }
                else{
                    if(showTip){
                        ScreenTipManager.Instance.ShowTip(conditionNotTrueTip);
                    }
                    return false;
                }
            }
            else{
                return true;
            }
        }
    }
}

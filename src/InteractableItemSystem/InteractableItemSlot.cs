/*
 * Holds at most one item under slotTransform and moves items between slots. On Awake it
 * instantiates the starting prefab as a child of slotTransform when one is assigned.
 * PlaceItemInSlot moves the item out of another slot only when that slot holds one and this slot
 * is empty: it reparents the item, snaps it into place and then clears the source. If this slot is
 * already full, it shows slotFullTip instead. BreakItemInSlot destroys the held item and empties
 * the slot.
 */
using ScreenTipSystem;
using UnityEngine;

namespace InteractableItemSystem{
    public class InteractableItemSlot : MonoBehaviour{
        public InteractableItem startingItemPrefab;
        [SerializeField] private Tip slotFullTip;
        [Header("References")]
        [SerializeField] private Transform slotTransform;
        [Header("Debug")]
        [SerializeField] private InteractableItem currentSlotItem;
        public InteractableItem CurrentSlotItem { get { return currentSlotItem; } }

        private void Awake() {
            if (startingItemPrefab){
                PlaceStartingItem();
            }
        }

        /// <summary>
        /// The result is true only when the item actually moved. When both slots are empty, neither
        /// of the first two branches matches and the last branch returns false.
        /// </summary>
        public bool PlaceItemInSlot(ref InteractableItemSlot oldSlot){
            if (!oldSlot.SlotIsEmpty() && SlotIsEmpty()){
                currentSlotItem = oldSlot.CurrentSlotItem;
                // Reparenting and then zeroing local position and rotation snaps the item onto
                // slotTransform, so it follows the slot from then on.
                currentSlotItem.transform.parent = slotTransform;
                currentSlotItem.transform.localPosition = Vector3.zero;
                currentSlotItem.transform.localRotation = Quaternion.identity;
                // The source is cleared only after its item reference has been read above, because
                // RemoveItemFromSlot nulls that reference.
                oldSlot.RemoveItemFromSlot();

                if (GameManager.Instance.Debug){
                    Debug.Log($"Interactable item succesfully placed from: {oldSlot.name} to: {name}'s slot");
                }
                return true;
            }
            else if(!SlotIsEmpty()){
                ScreenTipManager.Instance.ShowTip(slotFullTip);
                
                if (GameManager.Instance.Debug){
                    Debug.Log($"Interactable item not placed from: {oldSlot.name} to: {name}'s slot due to slot being full");
                }
                return false;
            }
            else{
                if (GameManager.Instance.Debug){
                    Debug.Log($"Error in placing item");
                }
                return false;
            }
        }

        public void BreakItemInSlot(){
            if (currentSlotItem){
                Destroy(currentSlotItem.gameObject);
            }
            // Clears the reference even when it was already null, so the debug log prints in
            // either case.
            RemoveItemFromSlot();
        }

        private void RemoveItemFromSlot(){
            if (GameManager.Instance.Debug){
                Debug.Log($"Interactable Item Removed From: {name}'s slot");
            }

            currentSlotItem = null;
        }

        /// <summary>
        /// Uses Unity's overloaded equality, so an item whose GameObject was destroyed also counts
        /// as empty.
        /// </summary>
        private bool SlotIsEmpty(){
            return currentSlotItem == null;
        }

        private void PlaceStartingItem(){
            var newItem = Instantiate(startingItemPrefab.gameObject, slotTransform.position, slotTransform.rotation, slotTransform).GetComponent<InteractableItem>();
            currentSlotItem = newItem;
        }
    }
}

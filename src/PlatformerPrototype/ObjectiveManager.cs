/*
 * Tracks completion of required and optional objectives by listening to each one's onCompletion.
 * Each completed required objective is recorded by its index in objectives, saved through
 * SaveSystem and used to fire a per-index event; optional ones can only advance the UI. On Start
 * it loads the saved indices, marks those objectives complete and re-invokes their completion
 * events to rebuild the level. It also hands a carried item back to the player if a give objective
 * was done but no matching condition objective used that item. Update fires
 * onAllObjectivesComplete once the completed count equals the required count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using PlatformerSaveSystem;
using InteractableItemSystem;

namespace PlatformerPrototype{
    public class ObjectiveManager : MonoBehaviour {
        public List<Objective> objectives;
        public List<Objective> optionalObjectives;
        [SerializeField] private ObjectiveDisplayManager odm;
        [Header("Events")]
        public UnityEvent onAllObjectivesComplete;
        [Tooltip("Higher level event for an objective completion.")]
        public List<UnityEvent> onObjectiveComplete;
        [Header("Debug")]
        [SerializeField] private List<int> objectivesCompleted;
        private bool allObjectivesCompleted;
        /// <summary>
        /// Number of UI steps reached. It advances on each completion of an objective with
        /// includeInUI and is passed to the display manager.
        /// </summary>
        private int activeUIObjectiveIndex;


        private void Start() {
            foreach (var objective in objectives){
                objective.onCompletion.AddListener(ObjectiveComplete);
            }            
            foreach (var optionalObjective in optionalObjectives){
                optionalObjective.onCompletion.AddListener(ObjectiveComplete);
            }
            
            // Runs after the listeners are attached, so the re-invoked completion events below
            // reach ObjectiveComplete. Loaded objectives therefore also advance the UI counter,
            // while the Contains check stops them from being added or saved again.
            LoadAndInitializeObjectiveStates();
        }

        private void Update(){
            CheckAllObjectivesComplete();
        }

        private void CheckAllObjectivesComplete(){
            // Compares counts only. This relies on the recorded indices being distinct, which the
            // Contains check in ObjectiveComplete keeps for new entries.
            if (objectivesCompleted.Count == objectives.Count && !allObjectivesCompleted){
                AllObjectivesComplete();
            }
        }
        private void AllObjectivesComplete(){
            onAllObjectivesComplete.Invoke();
            allObjectivesCompleted = true;
            if (GameManager.Instance.Debug)
            {
                Debug.Log("All objectives completed!");
            }
        }

        public void ObjectiveComplete(Objective objective){
            // Optional objectives are not in this list and get -1, so they skip the event and
            // saving but can still move the UI.
            var index = objectives.IndexOf(objective);
            // onObjectiveComplete may be shorter than objectives; indices past its end fire no
            // event.
            if (index >= 0 && onObjectiveComplete.Count > index){
                onObjectiveComplete[index].Invoke();
            }
            if (index >= 0 && !objectivesCompleted.Contains(index)){
                objectivesCompleted.Add(index);
                SaveObjectiveStates();
            }
            if (objective.includeInUI){
                IncrementObjectiveUI();
            }

            if (GameManager.Instance.Debug){
                Debug.Log("Objective " + index + " completed!");
            }
        }

        public void IncrementObjectiveUI(){
            activeUIObjectiveIndex++;
            odm.UpdateStates(activeUIObjectiveIndex);
        }

        private void SaveObjectiveStates(){
            SaveSystem.SaveObjectives(objectivesCompleted);
        }

        private void LoadAndInitializeObjectiveStates(){
            objectivesCompleted = SaveSystem.LoadObjectives();
            InteractableItemSlot persistantItemSlot = null;

            for (int i = 0; i < objectivesCompleted.Count; i++){
                var objectiveIndex = objectivesCompleted[i];
                // Saved indices index straight into objectives, so the list order must match the
                // order used when they were saved.
                var objective = objectives[objectiveIndex];

                objective.completed = true;
                objective.onCompletion.Invoke(objectives[objectiveIndex]); // Manually Invoke onCompletion to properly initialize the level after loading

                // Example: with saved indices [0, 2], where 0 is a give objective holding "Key"
                // and 2 is a condition objective wanting "Key", the slot from 0 is remembered and
                // then cleared at 2, so nothing is handed back. With only [0], the item goes to
                // the player. A later give objective replaces any earlier remembered slot.
                if (objective.objectiveType.Equals(Objective.ObjectiveType.ItemGiveInteractable)){
                    persistantItemSlot = objective.GetComponent<InteractableItemSlot>();
                    
                }else if (objective.objectiveType.Equals(Objective.ObjectiveType.ItemAsConditionInteractable) && persistantItemSlot != null && objective.GetComponent<InteractableObjective>().interactableItem.ItemName == persistantItemSlot.CurrentSlotItem.ItemName){
                        persistantItemSlot = null;
                }
            }

            // The item moves only if the player's slot is empty; otherwise PlaceItemInSlot shows
            // the slot-full tip.
            if (persistantItemSlot != null){
                var playerItemSlot = GameManager.Instance.Player.GetComponent<InteractableItemSlot>();
                playerItemSlot.PlaceItemInSlot(ref persistantItemSlot);
                
                Debug.Log($"Item placed in hand: {persistantItemSlot.name}");
            }
        }

        private void OnDrawGizmosSelected(){
            // When selected in the editor, draws a line between each pair of consecutive
            // objectives in list order.
            for (int i = 1; i < objectives.Count; i++){
                if (i < objectives.Count){
                    Gizmos.DrawLine(objectives[i - 1].transform.position, objectives[i].transform.position);
                }
            }
        }
    }
}

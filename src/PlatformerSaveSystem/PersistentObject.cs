/*
 * Keeps an object's destroyed flag across sessions, keyed by its GameObject name. Start loads the
 * state, which creates a default entry if none exists, and deactivates the object if it was
 * destroyed earlier. OnDestroyed marks the state and saves it. Objects that share a name share one
 * saved state.
 */
using UnityEngine;

namespace PlatformerSaveSystem {
    public class PersistentObject : MonoBehaviour {
        private PersistentObjectState state;

        private void Start() {
            InitializeState();
        }

        private void InitializeState() {
            state = SaveSystem.LoadPersistentObjectState(name);
            if (state.destroyed) {
                if (GameManager.Instance.Debug) {
                    Debug.Log($"Persistent object: {name} ID: {GetInstanceID()} has been destroyed before! Deactivating!");
                }
                gameObject.SetActive(false);
            }
        }

        public void OnDestroyed() {
            state.destroyed = true;
            SaveState();
            if (GameManager.Instance.Debug) {
                Debug.Log($"Persistent object: {name} ID: {GetInstanceID()} destroyed!");
            }
        }

        private void SaveState() {
            SaveSystem.SavePersistentObjectState(name, state);
        }
    }
}

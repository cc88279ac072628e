/*
 * Save record for a persistent object; destroyed is false unless given otherwise.
 */
using System;

namespace PlatformerSaveSystem {
    [Serializable]
    public class PersistentObjectState {
        public bool destroyed;

        public PersistentObjectState(bool destroyed = false) {
            this.destroyed = destroyed;
        }
    }
}

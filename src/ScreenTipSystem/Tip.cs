using System;

namespace ScreenTipSystem {
    [Serializable]
    public class Tip {
        public string text;
        public float duration = 3f;
        /// <summary>
        /// Set for tips about the player's own state, which show wherever the player is.
        /// </summary>
        public bool ignorePlayerDistance;

        public Tip(string text, float duration, bool ignorePlayerDistance = false) {
            this.text = text;
            this.duration = duration;
            this.ignorePlayerDistance = ignorePlayerDistance;
        }
    }
}

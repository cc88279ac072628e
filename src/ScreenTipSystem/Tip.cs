/*
 * A tip's text and the seconds ScreenTipManager keeps it on screen, serializable so the Inspector
 * can set it.
 */
using System;

namespace ScreenTipSystem {
    [Serializable]
    public class Tip {
        public string text;
        public float duration = 3f;
        public bool ignorePlayerDistance;

        public Tip(string text, float duration, bool ignorePlayerDistance = false) {
            this.text = text;
            this.duration = duration;
            this.ignorePlayerDistance = ignorePlayerDistance;
        }
    }
}

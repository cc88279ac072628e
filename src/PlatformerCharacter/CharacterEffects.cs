/*
 * Plays audio and haptic feedback for jump, leap, gold changes and landing through UnityEvents
 * whose handlers Start subscribes; other components invoke them. Gold sounds pick a clip by how
 * much gold arrived at once. They get quieter and lower as the static goldInAir count nears its
 * recorded peak, maxGoldInAir. Both statics are shared by every instance, and Update resets them
 * once a startup delay has passed and goldInAir is zero or below.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace PlatformerCharacter
{
    /// <summary>
    /// Handle player created audiovisual effects
    /// </summary>
    public class CharacterEffects : MonoBehaviour
    {
        [Header("Jump")]
        public UnityEvent onJump;

        [Header("Land")]
        public UnityEvent<bool> onLand;
        [SerializeField] private List<AudioClip> jumpAudioClips;
        private int jumpAudioIndex;

        [Header("Landing")]
        [SerializeField] AudioClip fallingDamageSound;
        [SerializeField] AudioClip fallingDamageCharacterReactSound;

        [Header("Leap")]
        public UnityEvent onLeap;
        [SerializeField] private List<AudioClip> leapAudioClips;
        private int leapAudioIndex;
        [SerializeField] Transform audioPosition;

        [Header("Collectables")]
        public UnityEvent<int> onGoldUpdated;
        [SerializeField] private List<AudioClip> goldAudioClips;
        CharacterCollectables collectables;
        /// <summary>
        /// Static, so every CharacterEffects shares these counts; writes through GoldInAir raise
        /// maxGoldInAir to any larger value.
        /// </summary>
        static int goldInAir;
        static int maxGoldInAir;

        [SerializeField] AnimationCurve effectCurve;

        /// <summary>
        /// Only counted down here, so once it runs out ResetGoldInAir checks every frame.
        /// </summary>
        float resetGoldInAirTimer = 2.5f;

        private void Start()
        {
            onJump.AddListener(JumpAudioEffects);
            onLeap.AddListener(LeapAudioEffects);
            onGoldUpdated.AddListener(GoldAudioEffects);
            onLand.AddListener(FallingDamageAudio);
        }

        private void Update()
        {
            ResetGoldInAir();
        }

        private void JumpAudioEffects()
        {
            // The index field is passed by ref, so its value carries over between calls.
            AudioSourcePool.Instance.PlayRandomSoundAtPos(ref jumpAudioClips, ref jumpAudioIndex, transform.position, 1f, 0.1f);
        }

        /// <summary>
        /// Only damaging landings make sound; the main clip also raises a stealth audible event at
        /// the character's position, and the reaction clip plays one unit higher.
        /// </summary>
        public void FallingDamageAudio(bool takeDamage) {
            if (takeDamage) {
                if (fallingDamageSound)
                {
                    AudioSourcePool.Instance.PlaySoundAtPosition(transform.position, fallingDamageSound, 1f, 0.9f);
                    StealthEventSystem.Instance.OnAudibleEvent.Invoke(GetComponent<Collider>(), transform.position, 0.2f);
                }

                if (fallingDamageCharacterReactSound)
                    AudioSourcePool.Instance.PlaySoundAtPosition(transform.position + Vector3.up, fallingDamageCharacterReactSound, 0.2f, 0.9f);
            }
        }

        /// <summary>
        /// A leap plays the normal jump sound plus a quieter leap clip at audioPosition.
        /// </summary>
        private void LeapAudioEffects()
        {
            JumpAudioEffects();
            AudioSourcePool.Instance.PlayRandomSoundAtPos(ref leapAudioClips, ref leapAudioIndex, audioPosition.position, 0.25f, 0.2f);
        }

        public static int GoldInAir
        {
            get => goldInAir;
            set
            {
                if (value > maxGoldInAir)
                    maxGoldInAir = value;
                
                goldInAir = value;
            }
        }

        /// <summary>
        /// Zero or negative changes, such as purchases, make no sound. The clip index scales
        /// goldThisFrame against maxGoldPerContainer, capped at 1: with 100 per container and 5
        /// clips, 50 gold picks index 2. The curve value at goldInAir / maxGoldInAir moves pitch
        /// from 0.85 to 0.75 and volume from 0.5 to 0.3. Afterwards goldInAir drops by the amount
        /// collected, or the peak is reset to 1 if goldInAir was already zero or below.
        /// </summary>
        private void GoldAudioEffects(int goldThisFrame)
        {
            if (!collectables)
                collectables = GetComponent<CharacterCollectables>();

            if (goldThisFrame > 0)
            {
                //Pick a sound from the array for the amount of gold
                int goldAmountIndex = Mathf.RoundToInt(Mathf.Clamp01((float)goldThisFrame / collectables.maxGoldPerContainer) * (goldAudioClips.Count - 1));

                if(GameManager.Instance.Debug)
                    Debug.Log(((float)goldInAir / maxGoldInAir).ToString() + " " + goldInAir + "/" + maxGoldInAir);

                //Make volume and pitch lower when collecting more gold at once
                float t = effectCurve.Evaluate((float)goldInAir / maxGoldInAir);

                //Make gold collect effect change with amount of gold
                float pitch = Mathf.Lerp(0.85f, 0.75f, t);
                float volume = Mathf.Lerp(0.5f, 0.3f, t);

                if(GameManager.Instance.Debug)
                    Debug.Log(volume + " volume | pitch " + pitch);

                AudioSourcePool.Instance.PlaySoundAtPosition(transform.position + Vector3.up, goldAudioClips[goldAmountIndex], volume, pitch);

                GlobalHapticsManager.Instance.PlayEvent(GlobalHapticsManager.HapticsEvent.ShortWeakBurst);

                if (goldInAir > 0)
                    goldInAir -= goldThisFrame;
                else
                    maxGoldInAir = 1;
            }
        }

        /// <summary>
        /// Clamps a negative count back to 0 and sets the peak to 1, so the next ratio starts over
        /// against a base of 1.
        /// </summary>
        private void ResetGoldInAir()
        {
            if(resetGoldInAirTimer > 0)
            {
                resetGoldInAirTimer -= Time.deltaTime;
                return;
            }
            
            if (goldInAir <= 0)
            {
                goldInAir = 0;
                maxGoldInAir = 1;
            }
        }
    }
}

/*
 * Listens to a SendTriggerMessages component's enter and stay events and sounds the alarm when a
 * player-tagged collider enters while the alarm is online and not already sounding. Sounding
 * reports an audible stealth event at the player's position and raises onAlarmTrigger. A timer
 * counts up every frame, and a player staying inside the trigger keeps zeroing it. As a result,
 * the alarm resets only after alarmResetDuration seconds without the player present. Online
 * switches entry detection and raises the matching event.
 */
using UnityEngine;
using UnityEngine.Events;
using PlatformerUtility;
using PlatformerEnemySystem;

namespace PlatformerEnemySystem{
    public class Alarm : MonoBehaviour{
        private bool alarmSounded;
        private float alarmResetTimer;
        [SerializeField] private float alarmResetDuration = 5f;
        [SerializeField] private string playerTag = "Player";
        [Header("Settings")]
        [SerializeField] private SendTriggerMessages triggerMessages;

        [SerializeField] private UnityEvent onAlarmTrigger;
        [SerializeField] private UnityEvent onAlarmReset;
        
        [Header("Enable/Disable")]
        [SerializeField] private bool online = true;

        [Space]
        [SerializeField] private UnityEvent onSetOnline;
        [SerializeField] private UnityEvent onSetOffline;
        public bool Online {
            get { return online; } 
            set { SetOnline(value); }
        }


        private void Start(){
            // Listeners are attached in Start, so triggerMessages must already be assigned when
            // play begins.
            triggerMessages.onTriggerEnter.AddListener(OnTriggerEnterAction);
            triggerMessages.onTriggerStay.AddListener(OnTriggerStayAction);
        }

        private void Update(){
            RunAlarmTimer();
        }

        private void OnTriggerEnterAction(Collider other){
            // alarmSounded blocks re-triggering while the alarm is up. An offline alarm ignores
            // entries but still counts down and resets.
            if (!alarmSounded && other.CompareTag(playerTag) && online){

            TriggerAlarm(other);

            }
        }

        private void OnTriggerStayAction(Collider other){
            // Runs whatever the online or alarm state, so the countdown restarts for as long as
            // the player lingers inside.
            if (other.CompareTag(playerTag)){
                alarmResetTimer = 0f;
            }
        }

        /// <summary>
        /// Example: with a duration of 5, the timer passes 5 after about five seconds without stay
        /// calls, and the next frame resets the alarm. While the alarm is silent, the timer simply
        /// stops at or just past the duration.
        /// </summary>
        private void RunAlarmTimer(){
            if (alarmResetTimer < alarmResetDuration){
                alarmResetTimer += Time.deltaTime;
            }
            else{
                if (alarmSounded){
                    ResetAlarm();
                }
            }
        }

        private void TriggerAlarm(Collider other){
            alarmSounded = true;
            alarmResetTimer = 0f;
            // Passes the player's collider and position to the stealth event system before the
            // local event fires.
            StealthEventSystem.Instance.OnAudibleEvent.Invoke(other, other.transform.position, 1f);
            onAlarmTrigger.Invoke();
            if (GameManager.Instance.Debug){
                Debug.Log($"{name} alarm triggered!");
            }
        }

        private void ResetAlarm(){
            alarmSounded = false;
            onAlarmReset.Invoke();
            alarmResetTimer = 0f;
            if (GameManager.Instance.Debug){
                    Debug.Log($"{name} alarm reset!");
            }
        }

        /// <summary>
        /// The parameter shadows the field, hence this.online. The event fires even when the value
        /// does not change.
        /// </summary>
        private void SetOnline(bool online){
            this.online = online;
            if (online){
                onSetOnline.Invoke();
            }
            else{
                onSetOffline.Invoke();
            }
        }
    }
}

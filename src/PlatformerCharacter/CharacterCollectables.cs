/*
 * Counts gold from particle systems whose particles hit this object, one coin per collision event,
 * and saves the total after every change. Each change is also passed to CharacterEffects through
 * onGoldUpdated. Purchase spends gold, or when there is not enough shows a tip with the price and
 * the missing amount.
 */
using System.Collections.Generic;
using UnityEngine;
using PlatformerSaveSystem;
using ScreenTipSystem;

namespace PlatformerCharacter
{
    /// <summary>
    /// Handle particles which would spawn on object like 
    /// coins/gold that the player picks up
    /// </summary>
    public class CharacterCollectables : MonoBehaviour
    {
        public int gold = 0;
        public int maxGoldPerContainer = 100;

        private ParticleSystem cachedPS;
        /// <summary>
        /// Reused buffer that GetCollisionEvents refills on each collision callback.
        /// </summary>
        public List<ParticleCollisionEvent> collisionEvents;
        CharacterEffects effects;

        private void Awake()
        {
            cachedPS = GetComponent<ParticleSystem>();
            collisionEvents = new List<ParticleCollisionEvent>();
            TryGetComponent(out effects);

            // Gold starts from the saved value, not from the field's default.
            gold = SaveSystem.LoadGold();
        }

        private void OnParticleCollision(GameObject other)
        {
            // Replaced by the colliding object's particle system; if that object has none, the
            // collision is ignored.
            cachedPS = other.GetComponent<ParticleSystem>();

            if (cachedPS)
            {
                cachedPS.GetCollisionEvents(gameObject, collisionEvents);

                // Each collision event is one particle hitting, so 12 particles landing in one
                // callback add 12 gold.
                gold += collisionEvents.Count;

                SaveSystem.SaveGold(gold);

                //Invoke effects using event
                if (effects)
                    effects.onGoldUpdated.Invoke(collisionEvents.Count);
            }

        }

        /// <summary>
        /// Succeeds whenever gold is at least price, so a price of 0 always succeeds. On failure,
        /// onGoldUpdated gets 0 so the effect still runs without a change. The tip joins three
        /// dialog fragments around the price and the shortfall: price 50 with 30 gold inserts 50
        /// and 20.
        /// </summary>
        public bool Purchase(int price)
        {
            if (gold >= price)
            {
                gold -= price;
                effects.onGoldUpdated.Invoke(-price);
                SaveSystem.SaveGold(gold);
                return true;
            }
            else
            {
                effects.onGoldUpdated.Invoke(0);

                string dialog = DialogManager.Instance.notEnoughGoldID;
                ScreenTipManager.Instance.ShowTip(new Tip(
                    DialogManager.dialogData[dialog][0] + price.ToString() + DialogManager.dialogData[dialog][1] + (price - gold).ToString() + DialogManager.dialogData[dialog][2],
                    3,
                    ignorePlayerDistance: true
                ));

                return false;
            }
        }
    }
}

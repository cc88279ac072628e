using UnityEngine;
using PlatformerSaveSystem;
using System.Collections.Generic;

namespace PlatformerCharacter
{
    // Create character stats scriptable object, useful to create different difficulty levels
    [CreateAssetMenu(fileName = "CharacterStats", menuName = "ScriptableObjects/New CharacterStats", order = 1)]
    public class CharacterStats : ScriptableObject
    {
        public int health;
        public float attackSpeed;
        public List<AudioClip> stepSounds;
    }
}

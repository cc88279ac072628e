/*
 * Holds an item's name, set in the Inspector, which slots and objectives compare to match items.
 */
using System;
using UnityEngine;

namespace InteractableItemSystem{
    [Serializable]
    public class InteractableItem : MonoBehaviour{
        
        [SerializeField]
        private string itemName;
        public string ItemName { 
            get { return itemName; } 
            private set { itemName = value; } 
        }

        public InteractableItem(string name){
            ItemName = name;
        }
    }
}

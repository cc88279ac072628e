/*
 * Static wrapper over QuickSave that stores all values under a single root, each under its own
 * key. Each load method reads its key if it exists, and otherwise writes a default and returns it,
 * so the first load also creates the entry. Each save builds a writer, writes and commits
 * immediately. Persistent object states sit in the same root under object-name keys, and the
 * counting and debug methods find them by scanning all keys. Reset deletes every key.
 */
using CI.QuickSave;
using System.Collections.Generic;
using System.Linq;
using PlatformerEnemySystem;
using PlatformerUtility;
using UnityEngine;

namespace PlatformerSaveSystem{
    public static class SaveSystem{
        #region Objectives
        /// <summary>
        /// Last list saved or loaded; shared by SaveObjectives, LoadObjectives and ToDebugString.
        /// </summary>
        private static List<int> completedObjectives = new List<int>();
        private const string rootName = "SaveLoad";
        private const string objectiveListKey = "ObjectiveList";
        private const string goldKey = "GoldKey";
        private const string timerKey = "TimerKey";
        private const string checkpointIndexKey = "LastCheckPointIndexKey";
        private const string weaponKey = "WeaponKey";
        private const string optionsKey = "OptionsKey";
        private const string dialogHistoryKey = "DialogHistoryKey";
        /// <summary>
        /// Last state read from storage; LoadPersistentObjectState returns this same instance.
        /// </summary>
        private static PersistentObjectState persistentObjectStateCache;


        /// <summary>Saves a list of completed objectives.</summary>
        public static List<int> SaveObjectives(List<int> objectivesCompletedOrdered){
            // ToList makes a new list, so later changes to the caller's list do not alter what is
            // cached and written.
            completedObjectives = objectivesCompletedOrdered.ToList();

            var writer = QuickSaveWriter.Create(rootName);

            writer.Write(objectiveListKey, completedObjectives);

            writer.Commit();
            if (GameManager.Instance.Debug){
                Debug.Log($"Objectives saved! Count: {completedObjectives.Count}");
            }
            return completedObjectives;
        }


        /// <summary>Returns ther list of completed objectives.</summary>
        public static List<int> LoadObjectives(bool inspector = false){

            var reader = QuickSaveReader.Create(rootName);
            // With no entry yet, an empty list is saved and returned, so a missing key never
            // yields null.
            if (reader.Exists(objectiveListKey)){
                completedObjectives = reader.Read<List<int>>(objectiveListKey);
                if (!inspector && GameManager.Instance.Debug){
                    Debug.Log($"Objectives loaded! Count: {completedObjectives.Count}");
                }
                // The returned list is the same object held in completedObjectives until the next
                // save or load replaces it.
                return completedObjectives;
            }
            else{
                return SaveObjectives(new List<int>());
            }
        }
        #endregion

        #region ObjectStates
        /// <summary>Saves a GameObject's state.</summary>
        public static PersistentObjectState SavePersistentObjectState(string key, PersistentObjectState newPersistentObjectState, bool inspector = false){
        
            var writer = QuickSaveWriter.Create(rootName);
        
            // The caller's key sits beside the fixed keys in the same root, so it must differ from
            // them or it overwrites that entry.
            writer.Write(key, newPersistentObjectState);
        
            writer.Commit();
            if (!inspector && GameManager.Instance.Debug){
                Debug.Log($"InstanceID: {key} persistent state saved! {(newPersistentObjectState.destroyed ? "Destroyed" : "Not Destroyed")}");
            }
            return newPersistentObjectState;
        }


        /// <summary>Gets a GameObject's state.</summary>
        public static PersistentObjectState LoadPersistentObjectState(string key, bool inspector = false){
            
            var reader = QuickSaveReader.Create(rootName);
            if (reader.Exists(key)) {
                persistentObjectStateCache = reader.Read<PersistentObjectState>(key);

                if (!inspector && GameManager.Instance.Debug) {
                    Debug.Log($"InstanceID: {key} persistent state loaded! { (persistentObjectStateCache.destroyed ? "Destroyed" : "Not Destroyed")}");
                }
                return persistentObjectStateCache;
            }
            else{
                // A missing key is saved as not destroyed, so every object that loads once
                // registers itself. This is what gives the crate and enemy totals their counts.
                return SavePersistentObjectState(key, new PersistentObjectState(), inspector);
            }
        }

        
        /// <summary>Returns "XX/YY Where Xs are destroyed crates and Ys are all crates.</summary>
        public static string CratesDestroyedText(){
            var reader = QuickSaveReader.Create(rootName);
            var keys = reader.GetAllKeys();
            var totalCrates = 0;
            var destroyedCrates = 0;
            foreach(var key in keys){
                // Matches any key containing the substring. Example: three matching keys whose
                // states are destroyed, not destroyed and destroyed give "2 / 3".
                if (key.Contains("DestroyableContainer")){
                    totalCrates++;
                    var state = reader.Read<PersistentObjectState>(key);
                    if (state.destroyed){ destroyedCrates++; }
                }
            }
            return $"{destroyedCrates} / {totalCrates}";
        }
        
        
        /// <summary>Returns "XX/YY Where Xs are destroyed coolguys and Ys are all coolguys.</summary>
        public static string EnemiesDestroyedText(){
            var reader = QuickSaveReader.Create(rootName);
            var keys = reader.GetAllKeys();
            var totalEnemies = 0;
            var destroyedEnemies = 0;
            foreach(var key in keys){
                // Same scan as the crate count, with a different substring.
                if (key.Contains("CoolGuy")){
                    totalEnemies++;
                    var state = reader.Read<PersistentObjectState>(key);
                    if (state.destroyed){ destroyedEnemies++; }
                }
            }
            return $"{destroyedEnemies} / {totalEnemies}";
        }
        #endregion

        #region Gold
        /// <summary>Saves current gold.</summary>
        public static void SaveGold(int newGold){
            // Write returns the writer, which lets Commit follow in the same chain.
            QuickSaveWriter.Create(rootName).Write(goldKey, newGold).Commit();
        }


        /// <summary>Gets current gold.</summary>
        public static int LoadGold(){
            var reader = QuickSaveReader.Create(rootName);
            if (reader.Exists(goldKey)){
                return reader.Read<int>(goldKey);
            }
            else{
                // The first read writes 0 so that later reads find the key.
                SaveGold(0);
                return 0;
            }
        }
        #endregion

        #region Level

        /// <summary>Saves current checkpoint index.</summary>
        public static void SaveCheckpointIndex(int newIndex){
            QuickSaveWriter.Create(rootName).Write(checkpointIndexKey, newIndex).Commit();
        }

        
        /// <summary>Gets current checkpoint index.</summary>
        public static int LoadCheckpointIndex(){
            var reader = QuickSaveReader.Create(rootName);
            if (reader.Exists(checkpointIndexKey)){
                return reader.Read<int>(checkpointIndexKey);
            }
            else{
                SaveCheckpointIndex(0);
                return 0;
            }
        }
        #endregion

        #region Settings
        /// <summary>Saves current weapon's prefab's name</summary>
        public static void SaveWeapon(string name){
            QuickSaveWriter.Create(rootName).Write(weaponKey, name).Commit();
        }


        /// <summary>Gets saved weapon's prefab's name</summary>
        public static string LoadWeapon(){
            var reader = QuickSaveReader.Create(rootName);
            if (reader.Exists(weaponKey)){
                return reader.Read<string>(weaponKey);
            }
            else{
                // This fallback name is also saved, so later loads return it from storage.
                var defaultWeaponName = "Assault Knife Clear";
                SaveWeapon(defaultWeaponName);
                return defaultWeaponName;
            }
        }


        /// <summary>Saves current Settings.</summary>
        public static void SaveSettings(Settings options){
            QuickSaveWriter.Create(rootName).Write(optionsKey, options).Commit();
        }


        /// <summary>Gets current Settings.</summary>
        public static Settings LoadSettings(){
            var reader = QuickSaveReader.Create(rootName);
            if (reader.Exists(optionsKey)){
                return reader.Read<Settings>(optionsKey);
            }
            else{ 
                // Default Settings built from 1f and two false values are saved on the first read.
                var options = new Settings(1f, false, false);
                SaveSettings(options);
                return options;
            }
        }
        #endregion

        #region Misc
        ///<summary>Saves current dialogHistory</summary>
        public static List<string> SaveDialogHistory(List<string> dialogHistory){
            QuickSaveWriter.Create(rootName).Write(dialogHistoryKey, dialogHistory).Commit();
            // Returns the list it was given, so LoadDialogHistory's default is the new empty list
            // it passed in.
            return dialogHistory;
        }


        /// <summary>Gets current dialogHistory</summary>
        public static List<string> LoadDialogHistory(){
            var reader = QuickSaveReader.Create(rootName);

            if (reader.Exists(dialogHistoryKey)){
                return reader.Read<List<string>>(dialogHistoryKey);
            }
            else{
                return SaveDialogHistory(new List<string>());
            }
        }


        ///<summary>Saves current gameTimer</summary>
        public static void SaveTimer(float timer){
            QuickSaveWriter.Create(rootName).Write(timerKey, timer).Commit();
        }


        /// <summary>Gets current gameTimer</summary>
        public static float LoadTimer(){
            var reader = QuickSaveReader.Create(rootName);

            if (reader.Exists(timerKey)){
                return reader.Read<float>(timerKey);
            }
            else{
                // Writes 0 on the first read so the timer key exists afterwards.
                SaveTimer(0);
                return 0f;
            }
        }
        #endregion

        /// <summary>Resets the save file, with debug option.</summary>
        public static void Reset(bool inspector = false){
            var writer = QuickSaveWriter.Create(rootName);
            // The keys are copied with ToList, so deleting entries does not alter the sequence
            // being looped over.
            var keys = writer.GetAllKeys();

            foreach (var key in keys.ToList()){
                writer.Delete(key);
            }
            
            // Commit writes the emptied root back to storage.
            writer.Commit();
            
            if (!inspector && GameManager.Instance.Debug){
                Debug.Log("Save System Reset");
            }
        }


        /// <summary>Returns a debug string using the save file.</summary>
        public static string ToDebugString(){
            // Each load call here writes a default when its key is missing, so building this
            // string can add entries to the save.
            var dbgString = "";
            dbgString += $"Checkpoint Index: {LoadCheckpointIndex()}\n";
            dbgString += $"Current Weapon: {LoadWeapon()}\n";
            dbgString += $"Gold: {LoadGold()}\n";
            dbgString += $"Timer: {LoadTimer()}\n";
            var options = LoadSettings();
            dbgString += $"Settings:\n   Sensitivity: {options.sensitivity}\n   Invert Horizontal Camera: {options.invertHor}\n   Invert Vertical Camera: {options.invertVer}\n";

            // Passing true skips the load's debug log.
            completedObjectives = LoadObjectives(true);
            for (int i = 0; i < completedObjectives.Count; i++){
                dbgString += $"Objective {completedObjectives[i]} completed!\n";
            }
            
            var reader = QuickSaveReader.Create(rootName);
            dbgString += "Persistent Objects:\n";
            foreach (var key in reader.GetAllKeys()){
                PersistentObjectState state;
                // Tries every key as a PersistentObjectState, listing the keys that read
                // successfully and skipping the rest.
                if (reader.TryRead(key, out state)){
                    dbgString += $"   {key} {(state.destroyed ? "destroyed!" : "not destroyed!")}\n";
                }
            }
            return dbgString;
        }
    }
}

/*
 * Holds one mission pool's state. Only progress is serialized: the counters, the used and finished
 * mission ids, the lock flag and the active mission. The mission list and all display and
 * configuration settings are NonSerialized, so after loading they must be set again in code, for
 * example through PoolWithAction. missionsUnlocked starts at 1 so the first mission is open, and
 * MissionRingView uses it and hardcoreMissionsUnlocked to decide which cards are locked and where
 * the ring starts.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;
using Utils;

namespace Serializer
{
    [Serializable]
    public class MissionPool
    {
        public MissionPoolType              id;
        public Mission                      activeMission;
        public int                          missionsCompleted;
        /// <summary>
        /// A count, not an index: a value of 1 opens only index 0.
        /// </summary>
        public int                          missionsUnlocked = 1;

        public int                          missionsUntilBoss = 0;

        [NonSerialized]
        public List<Mission>                missions;

        public List<int>                    usedMissionIds;
        public bool                         lockOpened;
        public int                          bossMissionsWon;

        public Utils.SerializableSet<int>   finishedMissionIds;

        [NonSerialized]
        public string                       nameKey;

        [NonSerialized]
        public int                          bossBattleFrequency;

        [NonSerialized]
        public int                          limitToOpen;

        [NonSerialized]
        public string                       cardName;

        [NonSerialized]
        public bool                         locked;

        [NonSerialized]
        public string                       lockedScreenBg;

        [NonSerialized]
        public int                          usedMissionListLength;

        [NonSerialized]
        public string                       musicFile;

        [NonSerialized]
        public string                       scrollViewItemPrefabName;

        [NonSerialized]
        public int                          menuBackgroundLevelID;

        [NonSerialized]
        public int                          unlockPrice;
    
        /// <summary>
        /// OptionalField lets saves written before this field existed still deserialize; for new
        /// pools it starts at 1, like missionsUnlocked.
        /// </summary>
        [OptionalField]
        public int                          hardcoreMissionsUnlocked = 1;

        public MissionPool()
        {
        }

        public static MissionPool PoolWithAction(Action<MissionPool> action)
        {
            MissionPool p = new MissionPool();
            // The action fills in the pool's fields, including the NonSerialized ones, and the
            // same object is returned.
            action(p);

            return p;
        }
    }
}

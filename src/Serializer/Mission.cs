/*
 * Serializable mission definition that also holds the mission's live progress. Missions are built
 * with MissionWithAction and copied by a BinaryFormatter round trip: a direct copy, a hardcore
 * copy, or Base64 text through EncodedMission and MissionWithEncodedString. Each copy runs its
 * instantiationAction again. Progress is reported through SetConditionTypeUpTo and
 * IncreaseConditionTypeBy. A met loss condition resets the mission when resetOnFail is set, and a
 * met victory condition calls Complete. Complete marks the mission done only when every victory
 * condition is met and no loss condition is, then notifies GameManager and analytics.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using UnityEngine;
using Utils;

namespace Serializer
{
    [Serializable]
    public class Mission
    {

        public bool active;
        public bool allowsHighScore;
        public int id;
        public int players;
        public DateTime date;
        public GameMode gameMode;
        public bool isHardcoreVersion;
        public string missionName;
        public string missionDescription;
        /// <summary>
        /// OptionalField lets data serialized before this field existed still deserialize.
        /// </summary>
        [OptionalField]
        public string helpText = string.Empty;
        public string[] missionDescriptionReplaceStrings;

        public ArrayList carPoolP1;
        public ArrayList carPoolP2;
        public ArrayList alternativeCarPoolP2;
        public bool useAlternativeCarPool;
        public float customSpawnInterval;
        public bool useCustomSpawnInterval;
        public bool summonP2CarsAndHelmetsInOrder;
        public int p2PoolIndex;

        public ArrayList helmetPoolP1;
        public ArrayList helmetPoolP2;
        public bool useInvisibleHelmetForP1;
        public bool useInvisibleHelmetForP2;
        public int specificCarToKill;
        public int specificHelmetToKill;

        public ArrayList levelPool;

        public EndCondition[] endConditions;
        public Reward[] rewards;

        public bool rewardCollected;
        public bool resetOnFail;
        public bool completed;
        public bool victoryScreenShown;
        public bool victoryPopUpShown;
        public bool useImmuneHelmetP1;
        public bool useImmuneHelmetP2;
        public int missionVersion;
        public string musicFile;
        public RoundSettings roundSettingsOverride;

        /// <summary>
        /// MissionRingView compares this with a pool's id to tell whether a completed mission
        /// belongs to the pool on screen.
        /// </summary>
        public MissionPoolType poolId;

        public enum RewardType
        {
            Coins,
            Car,
            Level,
            Helmet,
            Keys,
            BossAchievement,
            CoinsWithAdReward
        }

        [Serializable]
        public class Reward
        {
            public RewardType type;
            public int value;

            public Reward() { }

            public Reward(RewardType type, int value)
            {
                this.type = type;
                this.value = value;
            }
        }

        public enum EndConditionType
        {
            AllWinConditions,
            AllLossConditions,
            AllConditions,
            WinRounds,
            LoseRounds,
            WinGames,
            LoseGames,
            CollectItems,
            KothScore,
            KillBoss,
            KillSpecificEnemy,
            SmashHelmets,
            HeadShots,
            WaterKills,
            SawbladeKills,
            FlawlessVictories,
            CompleteMissions,
            LoseItems,
            FootballGoals,
            FootballOpponentGoals
        }

        [Serializable]
        public class EndCondition
        {
            /// <summary>
            /// True counts toward winning; false marks a loss condition, which blocks completion
            /// once its amount is reached.
            /// </summary>
            public bool victoryCondition = true;
            public EndConditionType type;
            public int amountComplete;
            public int amountRequired;

            public EndCondition() { }

            public EndCondition(bool victoryCondition, EndConditionType type, int requiredAmount)
            {
                this.victoryCondition = victoryCondition;
                this.type = type;
                this.amountRequired = requiredAmount;
            }
        }

        public string[] collectableLayouts;
        public string collectableObject;

        [OptionalField]
        public bool collectablesSpawnInOrder;

        /// <summary>
        /// Serialized together with the mission and run on every copy produced by the methods
        /// below, so each copy can set itself up.
        /// </summary>
        public Action<Mission> instantiationAction;

        [OptionalField]
        public bool epic = false;

        /// <summary>
        /// Serialized inside its parent, so every copy of a mission carries its own copy of the
        /// hardcore version.
        /// </summary>
        [OptionalField]
        public Mission hardcoreVersion;

        /// <summary>
        /// NonSerialized, so copies and decoded missions always start with this set to false.
        /// </summary>
        [NonSerialized]
        public bool firstCompletion = false;

		[OptionalField]
		public int dayOffset;

        [OptionalField]
        public Rarity rarity;

        [OptionalField]
        public MissionTheme missionTheme;

        public Mission()
        {
        }

        public static Mission MissionWithAction(Action<Mission> action)
        {
            Mission m = new Mission();
            // The action fills in the new mission's fields before it is returned.
            action(m);

            return m;
        }

        public Mission instantiatedMission()
        {
            Mission theObj = null;

            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

            using (MemoryStream stream = new MemoryStream())
            {
                // Serializing and then deserializing gives a deep copy, so changing the copy's
                // progress never changes this definition.
                bf.Serialize(stream, this);
                // The stream is rewound to 0 so that deserialization reads from the first byte.
                stream.Position = 0;
                theObj = (Serializer.Mission)bf.Deserialize(stream);
            }
            if(theObj == null)
            {
                return null;
            }

            if (theObj.instantiationAction != null)
            {
                theObj.instantiationAction(theObj);
            }

            return theObj;
        }

        public Mission instantiatedHardcoreMission()
        {
            Mission theObj = null;

            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

            using (MemoryStream stream = new MemoryStream())
            {
                // This copies only the nested hardcore version, not the parent mission.
                bf.Serialize(stream, this.hardcoreVersion);
                stream.Position = 0;
                theObj = (Serializer.Mission)bf.Deserialize(stream);
            }

            if(theObj == null)
            {
                return null;
            }

            if (theObj.instantiationAction != null)
            {
                theObj.instantiationAction(theObj);
            }

            return theObj;
        }

        public string EncodedMission()
        {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

            using (MemoryStream stream = new MemoryStream())
            {
                bf.Serialize(stream, this);
                stream.Position = 0;

                byte[] theBytes = null;

                using (BinaryReader reader = new BinaryReader(stream))
                {
                    // The whole serialized stream is read back as bytes and then turned into
                    // Base64 text that MissionWithEncodedString can decode.
                    theBytes = reader.ReadBytes((int)stream.Length);
                }

                return Convert.ToBase64String(theBytes);
            }   
        }

        public static Mission MissionWithEncodedString(string encodedString, bool initialize)
        {
            // Convert.FromBase64String throws FormatException on text that is not valid Base64.
            byte[] dataBytes = Convert.FromBase64String(encodedString);

            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            Mission theObj = null;

            using (MemoryStream stream = new MemoryStream())
            {
                stream.Write(dataBytes, 0, dataBytes.Length);
                // After writing, the stream is rewound so that the formatter reads from the first
                // byte.
                stream.Position = 0;
                theObj = (Serializer.Mission)bf.Deserialize(stream);
            }

            if (theObj == null)
            {
                return null;
            }

            if (theObj.instantiationAction != null)
            {
                theObj.instantiationAction(theObj);
            }

            return theObj;
        }

        /// <summary>
        /// Progress is zeroed and the two runtime switches are turned off, but completed and the
        /// reward flags are left as they are.
        /// </summary>
        public void Reset()
        {
            // Reset mission to original state
            foreach (Mission.EndCondition cond in this.endConditions)
            {
                cond.amountComplete = 0;
            }

            this.useAlternativeCarPool = false;
            this.useCustomSpawnInterval = false;
        }

        /// <summary>
        /// Only plain Coins rewards count here; CoinsWithAdReward amounts are summed separately
        /// below.
        /// </summary>
        public int CoinRewardAmount()
        {
            int result = 0;
            foreach (Reward reward in this.rewards)
                if (reward.type == RewardType.Coins)
                    result += reward.value;

            return result;
        }

        public int CoinRewardAmountWithAd()
        {
            int result = 0;
            foreach (Reward reward in this.rewards)
                if (reward.type == RewardType.CoinsWithAdReward)
                    result += reward.value;
            return result;
        }

        public int CoinRewardAmountForCompletedMission()
        {
            int coinReward = this.CoinRewardAmount();

            float coinsFifths = coinReward/5.0f;

            // This equals ceil(coins/20)·5: 100 coins gives 20, then 5, then 25, and 30 coins
            // gives 6, then 1.5, rounded up to 2, then 10.
            return (int)(Mathf.Ceil(coinsFifths/4.0f)*5);
        }

        public int KeyRewardAmount()
        {
            int result = 0;
            foreach (Reward reward in this.rewards)
                if (reward.type == RewardType.Keys)
                    result += reward.value;

            return result;
        }

        /// <summary>
        /// A car, helmet or level reward counts as a gift; coins, keys and the other types do not.
        /// </summary>
        public bool HasGiftReward()
        {
            foreach (Mission.Reward reward in rewards)
            {
                if (reward.type == Mission.RewardType.Car ||
                    reward.type == Mission.RewardType.Helmet ||
                    reward.type == Mission.RewardType.Level)
                {
                    return true;
                }
            }

            return false;
        }

        public void SetConditionTypeUpTo(EndConditionType type, int amount)
        {
            foreach (EndCondition cond in endConditions)
            {
                // A condition matches when its type is the given one, or when the given type is an
                // aggregate that covers it: every win condition, every loss condition, or all
                // conditions.
                if (cond.type == type ||
                    cond.victoryCondition && type == EndConditionType.AllWinConditions ||
                    !cond.victoryCondition && type == EndConditionType.AllLossConditions ||
                    type == EndConditionType.AllConditions)
                {
                    // Progress only ever rises: with 3 already complete, passing 2 leaves it at 3.
                    if (cond.amountComplete <= amount)
                        cond.amountComplete = amount;

                    if (cond.amountComplete >= cond.amountRequired)
                    {
                        // Once the mission is completed, reaching a threshold has no further
                        // effect.
                        if (!completed && !cond.victoryCondition)
                        {
                            if (this.resetOnFail)
                                Reset();
                        }
                        else if (!completed && cond.victoryCondition)
                        {
                            // Complete checks all conditions again, so meeting one victory
                            // condition completes the mission only when the others are met too.
                            Complete();
                        }
                    }
                }
            }
        }

        public void IncreaseConditionTypeBy(EndConditionType type, int amount)
        {
            foreach (EndCondition cond in endConditions)
            {
                if (cond.type == type ||
                    cond.victoryCondition && type == EndConditionType.AllWinConditions ||
                    !cond.victoryCondition && type == EndConditionType.AllLossConditions ||
                    type == EndConditionType.AllConditions)
                {
                    // Unlike SetConditionTypeUpTo, this adds the amount to the current progress.
                    cond.amountComplete += amount;

                    if (cond.amountComplete >= cond.amountRequired)
                    {
                        if (!completed && !cond.victoryCondition)
                        {
                            if (this.resetOnFail)
                                Reset();
                        }
                        else
                            if (!completed && cond.victoryCondition)
                            {
                                Complete();
                            }
                    }
                }
            }
        }

        protected void Complete()
        {
            // The guard, together with setting completed before the callbacks below, makes
            // repeated calls do nothing.
            if(completed)
                return;
            
            foreach (EndCondition cond in endConditions)
            {
                if (cond.victoryCondition)
                {
                    if (cond.amountComplete < cond.amountRequired)
                        return;
                }
                else
                {
                    // Any loss condition that has reached its amount stops completion; a mission
                    // with no conditions completes at once.
                    if (cond.amountComplete >= cond.amountRequired)
                        return;
                }
            }
            
            completed = true;
            GameManager.Instance.MissionCompleted(this);

            // The event is sent as "Mission:Completed:" plus the raw missionName; only the log
            // line uses the localized text.
            AnalyticsController.GameAnalyticsDesignEvent(new string[] { "Mission", "Completed", this.missionName });
            Debug.Log("Mission completed: " + LocalizationManager.Instance.GetString(this.missionName));
        }

        public bool Failed()
        {
            foreach(EndCondition cond in this.endConditions)
            {
                // The mission counts as failed as soon as any single loss condition reaches its
                // required amount.
                if(!cond.victoryCondition && cond.amountComplete >= cond.amountRequired)
                    return true;
            }
            return false;
        }
    }
}

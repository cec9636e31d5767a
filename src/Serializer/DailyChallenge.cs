using System;

namespace Serializer
{
    [Serializable]
    public class DailyChallenge
    {
        public string descriptionKey;
        public string[] descriptionReplaceStrings;
        public int status;
        public int requirement;
        public DateTime deadline;
        public Mission.Reward[] rewards;

        public int CoinRewardAmount()
        {
            int result = 0;
            foreach (Mission.Reward reward in this.rewards)
                if (reward.type == Mission.RewardType.Coins)
                    result += reward.value;

            return result;
        }

        public void IncreaseConditionTypeBy(Mission.EndConditionType type, int amount)
        {
            throw new NotImplementedException("Daily challenges");
        }
    }
}

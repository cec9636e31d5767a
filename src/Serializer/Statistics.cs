using System;

namespace Serializer
{
    [Serializable]
    public class Statistics
    {
        public int GamesPlayed1PScore { get; set; }
        public int GamesPlayed2PScore { get; set; }
        public int GamesWon1PScore { get; set; }
        public int GamesPlayed1PKot { get; set; }
        public float KotAverageScore { get; set; }
        public int HelmetSmashed { get; set; }
        public int MissionCompleted { get; set; }
        public int KilledByMeteor { get; set; }
        public int KilledByWater { get; set; }
        public int FlawlessVictories { get; set; }
        public int Headshots { get; set; }
        public int UnicornsKilled { get; set; }
        public float TotalPlayTimeHours { get; set; }

        /// <summary>
        /// Localization key of the car the player has played most.
        /// </summary>
        public string FavoriteCar()
        {
            throw new NotImplementedException("Content and achievements");
        }

        /// <summary>
        /// Localization key of the car that has beaten the player most.
        /// </summary>
        public string NemesisCar()
        {
            throw new NotImplementedException("Content and achievements");
        }
    }
}

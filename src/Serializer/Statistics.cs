using System;
using System.Collections.Generic;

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
        /// Matches played with each car, by car id.
        /// </summary>
        public SerializableDictionary<int, int> CarsPlayed { get; set; } = new SerializableDictionary<int, int>();
        /// <summary>
        /// Matches lost to each opponent car, by car id.
        /// </summary>
        public SerializableDictionary<int, int> CarsLostTo { get; set; } = new SerializableDictionary<int, int>();

        /// <summary>
        /// Localization key of the car the player has played most.
        /// </summary>
        public string FavoriteCar()
        {
            return MostCountedCar(CarsPlayed);
        }

        /// <summary>
        /// Localization key of the car that has beaten the player most.
        /// </summary>
        public string NemesisCar()
        {
            return MostCountedCar(CarsLostTo);
        }

        /// <summary>
        /// "none" while no car has been counted.
        /// </summary>
        private static string MostCountedCar(SerializableDictionary<int, int> counts)
        {
            int carId = 0;
            int most = 0;
            foreach (KeyValuePair<int, int> count in counts)
            {
                if (count.Value > most)
                {
                    carId = count.Key;
                    most = count.Value;
                }
            }
            return most == 0 ? "none" : StaticDataObjects.GetLocalizationKeyForItem(Utils.ItemType.Car, carId);
        }
    }
}

/*
 * A serializable reward record holding a mission reward type, an integer value, and topic and
 * description strings, all set by the constructor.
 */
using System;
using SharedStructures;
using UnityEngine;

namespace Serializer
{
	[Serializable]
	public class GiftItem
	{
		public Mission.RewardType type;
		public int value;
		public string topic;
		public string description;

		public GiftItem(Mission.RewardType type, int value, string topic, string description)
		{
			this.type = type;
			this.value = value;
			this.topic = topic;
			this.description = description;
		}
	}
}

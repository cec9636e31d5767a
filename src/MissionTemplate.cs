using UnityEngine;
using Serializer;

/// <summary>
/// One mission as a data asset: its id, texts and pools, its end conditions (types with the
/// amounts beside them) and its rewards (types with the values beside them).
/// </summary>
public class MissionTemplate : ScriptableObject
{
	public int id;
	public string missionName;
	public string missionDescription;
	public Utils.GameMode gameMode;
	public int[] carPoolP1;
	public int[] carPoolP2;
	public int[] helmetPoolP1;
	public int[] helmetPoolP2;
	public int[] levelPool;
	public Mission.EndConditionType[] winConditions;
	public int[] winAmounts;
	public Mission.EndConditionType[] lossConditions;
	public int[] lossAmounts;
	public bool resetOnFail;
	public Mission.RewardType[] rewards;
	public int[] rewardValues;
	/// <summary>
	/// Above 0, the mission's rounds settings end the game at this score.
	/// </summary>
	public int scoreToEndGame;
	/// <summary>
	/// Above 0, the mission's round settings give the round to playerToWinByTime after this many
	/// seconds.
	/// </summary>
	public float winTime;
	public int playerToWinByTime;
	public bool epic;
	public Rarity rarity;
	public MissionTheme missionTheme;
}

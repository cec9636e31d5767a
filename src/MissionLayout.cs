using UnityEngine;

/// <summary>
/// A stadium's missions in order, loaded from Resources.
/// </summary>
public class MissionLayout : ScriptableObject
{
	public Serializer.MissionPoolType StadiumType;
	public MissionTemplate[] Missions;
}

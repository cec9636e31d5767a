using System;

/// <summary>
/// One mission of a stadium layout: its id and the mission it stands for.
/// </summary>
[Serializable]
public class MissionTemplate
{
	public int id;
	public Serializer.Mission mission;
}

public class SuperstarDataObjects
{
	/// <summary>
	/// The goal of a themed mission; each goal has its own count in SuperstarMissionType.
	/// </summary>
	public enum MissionTypes
	{
		KillEnemies,
		Race,
		Survive,
		CollectItems
	}
}

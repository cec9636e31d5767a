public static class MissionTemplateConverter
{
	/// <summary>
	/// Returns a new copy of the template's mission on every call, carrying the template's id.
	/// </summary>
	public static Serializer.Mission ConvertTemplateToMission(MissionTemplate missionTemplate)
	{
		Serializer.Mission mission = missionTemplate.mission.instantiatedMission();
		mission.id = missionTemplate.id;
		return mission;
	}
}

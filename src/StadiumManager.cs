/*
 * Loads mission layouts from Resources, indexes them by stadium type and lists those types in
 * availableStadiums. Initialize must run before GetStadiumMissions. That method builds a fresh
 * dictionary of Mission objects from a layout's templates on every call.
 */
using Serializer;
using System.Collections.Generic;
using UnityEngine;

public class StadiumManager {
    public MissionPoolType[] availableStadiums;

    private Dictionary<MissionPoolType, MissionLayout> _StadiumsByType;
    private bool _initialized = false;

    public void Initialize() {
        _StadiumsByType = new Dictionary<MissionPoolType, MissionLayout>();
        MissionLayout[] stadium_layouts = Resources.LoadAll<MissionLayout>("MissionLayouts/StadiumLayouts");
        for(int i = stadium_layouts.Length -1; i >= 0; --i) {
            // Dictionary.Add throws if two layouts share a StadiumType.
            _StadiumsByType.Add(stadium_layouts[i].StadiumType, stadium_layouts[i]);
        }

        int index = 0;
        availableStadiums = new MissionPoolType[_StadiumsByType.Count];
        foreach(MissionPoolType type in _StadiumsByType.Keys) {
            availableStadiums[index] = type;
            index++;
        }
        _initialized = true;
    }

    public Dictionary<int, Mission> GetStadiumMissions(MissionPoolType StadiumType) {
        if(! _StadiumsByType.ContainsKey(StadiumType)) {
            // Logging does not stop the lookup below, which then throws KeyNotFoundException.
            Debug.LogError("Stadium of type " + StadiumType.ToString() + " not found!");
        }

        Dictionary<int, Mission> missions = new Dictionary<int, Mission>();
        MissionTemplate[] missionTemplates = _StadiumsByType[StadiumType].Missions;
        for(int i = 0; i < missionTemplates.Length; ++i) {
            Mission m = MissionTemplateConverter.ConvertTemplateToMission(missionTemplates[i]);
            // Each mission is tagged with its stadium type, which the debug rows match against
            // their themes.
            m.poolId = StadiumType;
            missions.Add(missionTemplates[i].id, m);
        }
        return missions;
    }
}

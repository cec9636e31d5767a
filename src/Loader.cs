using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the match of GameManager.matchSettings when the Game scene loads: the scene manager, the
/// arena, the two cars with their helmets and drivers, and the in-game screens.
/// </summary>
public class Loader : MonoBehaviour
{
    /// <summary>
    /// The name of the GameObject that holds the match's BaseScene.
    /// </summary>
    public const string SCENE_MANAGER_NAME = "SceneManager";

    private void Awake()
    {
        GameManager gman = GameManager.Instance;
        MatchSettings settings = gman.matchSettings;
        Serializer.PlayerDataObject data = gman.PlayerData;
        Serializer.Mission mission = gman.currentMission;
        if (mission != null && mission.active)
        {
            // A mission draws the arena, cars and helmets from its own pools where it has them.
            settings.level = FromPool(mission.levelPool, settings.level);
            settings.p1Car = FromPool(mission.carPoolP1, settings.p1Car);
            settings.p2Car = FromPool(mission.useAlternativeCarPool ? mission.alternativeCarPoolP2 : mission.carPoolP2, settings.p2Car);
            settings.p1Helmet = FromPool(mission.helmetPoolP1, settings.p1Helmet);
            settings.p2Helmet = FromPool(mission.helmetPoolP2, settings.p2Helmet);
        }

        GameObject sceneObject = new GameObject(SCENE_MANAGER_NAME);
        BaseScene scene;
        if (settings.gameMode == Utils.GameMode.Multiplayer)
        {
            scene = gman.multiplayerSettings.multiplayerMode == GameManager.MultiplayerMode.Football ? sceneObject.AddComponent<MultiplayerFootballScene>() : (BaseScene)sceneObject.AddComponent<MultiplayerScene>();
        }
        else
        {
            scene = settings.gameMode == Utils.GameMode.Football ? sceneObject.AddComponent<FootballScene>() : sceneObject.AddComponent<BaseScene>();
        }

        // An id of 0 picks one of the player's open items at random.
        int level = settings.level != 0 ? settings.level : RandomId(data.openLevelIds);
        scene.mapScript = Instantiate(gman.GetLevel(level));
        // The mission's round settings may give the match another theme than its arena's.
        Serializer.RoundSettings rounds = mission != null && mission.active ? mission.roundSettingsOverride : null;
        gman.currentGameTheme = rounds != null && rounds.useCustomTheme ? rounds.levelTheme : gman.resourceManager.levelContentInfo[level].theme;

        int p1Car = settings.p1Car != 0 ? settings.p1Car : RandomId(data.openCarIds);
        int p1Helmet = settings.p1Helmet != 0 ? settings.p1Helmet : RandomId(data.openHelmetIds);
        scene.AddPlayer(1, gman.GetCar(p1Car), p1Helmet, settings.p1AIOn);

        int p2Car = settings.p2Car != 0 ? settings.p2Car : RandomId(data.openCarIds);
        int p2Helmet = settings.p2Helmet != 0 ? settings.p2Helmet : RandomId(data.openHelmetIds);
        scene.AddPlayer(2, gman.GetCar(p2Car), p2Helmet, settings.p2AIOn);

        // The replay of this match carries its own cars and arena, not the last match's details.
        gman.EveryplayManager.ResetMetaData();
        EveryplayMetadata metadata = gman.EveryplayManager.metadata;
        metadata.car1Id = p1Car;
        metadata.car2Id = p2Car;
        metadata.helmet1Id = p1Helmet;
        metadata.helmet2Id = p2Helmet;
        metadata.levelId = level;
        metadata.humanPlayers = (settings.p1AIOn ? 0 : 1) + (settings.p2AIOn ? 0 : 1);
        metadata.gameMode = settings.gameMode;
        // The mines count up from none as they are placed and explode.
        metadata.minesOnField = 0;
        metadata.minesExploded = 0;
        gman.EveryplayManager.SetMetaData(p1Car, p2Car, level);

        Instantiate(Resources.Load<GameObject>("UI/GameUI"));
    }

    private static int FromPool(System.Collections.ArrayList pool, int id)
    {
        return pool != null && pool.Count > 0 ? (int)pool[Random.Range(0, pool.Count)] : id;
    }

    private static int RandomId(ICollection<int> ids)
    {
        return new List<int>(ids)[Random.Range(0, ids.Count)];
    }
}

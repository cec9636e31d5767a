/*
 * Sets up one arena: its spawn points, optional mirroring and the sudden-death hazards that close
 * in on the players. Awake builds the per-type delay lookup, flips the level when the scene asks
 * for rotation mirroring (but not on a network client), and gathers spawn positions from children
 * by name. Start lets an active mission's round override replace the water type and hazard list,
 * then adds one hazard component per listed type. Callers then poll TryActivateSuddenDeath with a
 * countdown, while Retract, Stop, Reset and GetFreeSpawnPositions go to every hazard that Start
 * created.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;

public class Arena : MonoBehaviour
{
    public int id = -1;

    public string nameKey = String.Empty;

    public int price;

    public Rarity rarity;

    public SuddenDeathWater.WaterType suddenDeathWaterType;

    /// <summary>
    /// Starts as one entry holding the enum's zero value. Start may replace the whole array, and
    /// its length sets how many hazard components get added.
    /// </summary>
    public Utils.SuddenDeathType[] suddenDeathTypes = new Utils.SuddenDeathType[1];

    public float minWaterHeight = Utils.GlobalConstants.DefaultMinWaterLevel;

    public float maxWaterHeight = Utils.GlobalConstants.DefaultMaxWaterLevel;

    public float suddenDeathTime = 10; //in seconds

    public bool overrideSuddenDeathTime = false;

    /// <summary>
    /// Copied into _suddenDeathDelays in Awake. Each type may appear only once, because
    /// Dictionary.Add throws on a repeated key.
    /// </summary>
    public SuddenDeathDelay[] suddenDeathDelays;

    public Utils.LevelTheme theme;

    public Utils.LevelType type;

    public Utils.GroundType groundType;

    public Utils.LevelMirroringType mirroringType;

    public bool allowedInKothMode = true;

    public bool allowedInMultiplayer = false;

    public Utils.UnlockedBy unlockedBy;

    public Utils.LevelCameraPosition cameraPosition;

    public bool useForeground = true;

    public bool allowSpawningAbovePlayer = false;

    public bool onlySpawnAwayFromPlayer = false;

    public bool randomizeSpawnPositionsInMultiplayer = false;

    /// <summary>
    /// Found by the exact child names Spawn1 and Spawn2. Awake swaps these two when mirroring, so
    /// both children must exist in that case.
    /// </summary>
    private Transform _spawn1, _spawn2;

    public GameObject lightPrefab;

    private GameObject lightObj;

    /// <summary>
    /// Holds one hazard per entry of suddenDeathTypes, in the same order. It stays null until Start
    /// runs.
    /// </summary>
    private ISuddenDeath[] _suddenDeaths;

    /// <summary>
    /// Makes the alarm sound only once. None of the retract, stop or reset methods clear it.
    /// </summary>
    private bool _suddenDeathAlarmPlayed = false;

    private BaseScene _baseScene;

    /// <summary>
    /// Lists the types invoked since the last clear, so TryActivateSuddenDeath doesn't fire them
    /// again.
    /// </summary>
    private List<Utils.SuddenDeathType> _activeSuddenDeaths = new List<Utils.SuddenDeathType>();

    private Dictionary<Utils.SuddenDeathType, float> _suddenDeathDelays = new Dictionary<Utils.SuddenDeathType, float>();

    public Vector3 SpawnPositionP1
    {
        // Reads the child's current transform, so it reflects the swap made in Awake.
        get { return _spawn1.transform.position; }
        // The setter discards any value.
        private set { return; }
    }

    public Vector3 SpawnPositionP2
    {
        get { return _spawn2.transform.position; }
        private set { return; }
    }

    private List<Vector3> _spawnPositions = new List<Vector3>();

    private Vector3 _lightSpawnPosition = new Vector3(0, 0, 0);

    [Serializable]
    public class SuddenDeathDelay
    {
        public Utils.SuddenDeathType suddenDeathType;

        public float delay;
    }

    void Awake()
    {
        foreach (SuddenDeathDelay item in suddenDeathDelays)
        {
            _suddenDeathDelays.Add(item.suddenDeathType, item.delay);
        }

        _baseScene = FindObjectOfType<BaseScene>();

        // Mirroring by rotation is only applied when no network client is active.
        if (_baseScene.LevelMirrored && mirroringType == Utils.LevelMirroringType.Rotate)
        {
            if (!NetworkClient.active)
            {
                MirrorLevelByRotation();
            }
        }

        // Iterating a Transform visits direct children only. The exact Spawn1/Spawn2 tests come
        // before the generic Spawn prefix so those two are also kept as fields. LightSpawn doesn't
        // start with Spawn, so it reaches its own branch. _spawnPositions stores copies of
        // positions taken here, so the swap below doesn't change it.
        foreach (Transform child in transform)
        {
            if (child.name.Equals("Spawn1"))
            {
                _spawn1 = child;
                _spawnPositions.Add(child.transform.position);
                continue;
            }
            else if (child.name.Equals("Spawn2"))
            {
                _spawn2 = child;
                _spawnPositions.Add(child.transform.position);
                continue;
            }
            else if (child.name.StartsWith("Spawn"))
            {
                _spawnPositions.Add(child.transform.position);
                continue;
            }
            else if (child.name.StartsWith("LightSpawn"))
            {
                _lightSpawnPosition = child.position;
                continue;
            }
        }

        // Exchanges the two player spawns so that each player starts on the opposite side of the
        // flipped level.
        if (_baseScene.LevelMirrored && mirroringType == Utils.LevelMirroringType.Rotate && !NetworkClient.active)
        {
            var tempSpawn = _spawn1.position;
            _spawn1.position = _spawn2.position;
            _spawn2.position = tempSpawn;
        }
    }

    void Start()
    {
        var currentMission = GameManager.Instance.currentMission;

        // We can only override sudden death arrays from mission challenges at the moment
        // These wll override arena setup, so the arena will always featur only one suddent death albeit many can be added to mission

        if ((currentMission != null) && currentMission.active && (currentMission.roundSettingsOverride != null) && (currentMission.roundSettingsOverride.useCustomWaterType))
        {
            suddenDeathWaterType = currentMission.roundSettingsOverride.waterType;
        }

        // A non-empty mission list replaces the arena's own types entirely. An empty or null list
        // keeps the arena setup.
        if ((currentMission != null) && currentMission.active && (currentMission.roundSettingsOverride != null) && (currentMission.roundSettingsOverride.suddenDeathEnums != null) && (currentMission.roundSettingsOverride.suddenDeathEnums.Length > 0))
        {
            suddenDeathTypes = currentMission.roundSettingsOverride.suddenDeathEnums;
        }

        _suddenDeaths = new ISuddenDeath[suddenDeathTypes.Length];

        for (int i = 0; i < suddenDeathTypes.Length; i++)
        {
            Debug.Log("Add sudden death " + suddenDeathTypes[i]);
            _suddenDeaths[i] = AddSuddenDeath(suddenDeathTypes[i]);
        }
    }

    public void MirrorLevelByRotation()
    {
        // Assigns -1 rather than negating the X scale, so a second call leaves the level mirrored.
        // For example, scale (2,1,1) becomes (-1,1,1).
        transform.localScale = new Vector3(-1, transform.localScale.y, transform.localScale.z);

        if (lightObj != null)
        {
            Vector3 lightSpawnPos = lightObj.transform.position;
            // Negates only the light's depth coordinate and keeps X and Y.
            lightObj.transform.position = new Vector3(lightSpawnPos.x, lightSpawnPos.y, -lightSpawnPos.z);
        }
    }

    public string GetLevelType()
    {
        return type.ToString();
    }

    /// <summary>
    /// Activates every listed type that isn't already active once the remaining time plus its
    /// configured delay reaches zero. For example, a delay of 5 at a timer of -3 gives 2, so
    /// nothing happens; at -5 it gives 0, so it activates. Returns only the types activated by this
    /// call.
    /// </summary>
    public List<Utils.SuddenDeathType> TryActivateSuddenDeath(float suddenDeathTimer)
    {
        List<Utils.SuddenDeathType> activatedSuddenDeaths = new List<Utils.SuddenDeathType>();

        foreach (Utils.SuddenDeathType suddenDeathType in suddenDeathTypes)
        {
            if (_activeSuddenDeaths.Contains(suddenDeathType))
            {
                continue;
            }

            float timer = suddenDeathTimer;

            if (_suddenDeathDelays.ContainsKey(suddenDeathType))
            {
                float suddenDeathDelay = 0;
                _suddenDeathDelays.TryGetValue(suddenDeathType, out suddenDeathDelay);
                timer += suddenDeathDelay;
            }

            if (timer <= 0)
            {
                if (!_suddenDeathAlarmPlayed)
                {
                    AudioManager.Instance.FXPlayOneShot("alarm3", 0.5f, 1.0f, 0, false);
                    _suddenDeathAlarmPlayed = true;
                }

                // If Start hasn't run yet, this returns early, but the type is still reported and
                // the alarm flag still set.
                ActivateSuddenDeath(suddenDeathType);
                activatedSuddenDeaths.Add(suddenDeathType);
            }
        }

        return activatedSuddenDeaths;
    }

    /// <summary>
    /// Invokes the first hazard whose type matches and marks that type active. The counter is
    /// increased even when no hazard matches.
    /// </summary>
    public void ActivateSuddenDeath(Utils.SuddenDeathType type)
    {
        if (_suddenDeaths == null)
        {
            return;
        }

        Debug.Log("Activate sudden death");

        // Register activated sudden deaths in Everyplay
        GameManager.Instance.EveryplayManager.metadata.suddenDeathActivations++;

        foreach (ISuddenDeath suddenDeath in _suddenDeaths)
        {
            if (suddenDeath.GetSuddenDeathType().Equals(type))
            {
                suddenDeath.Invoke();
                _activeSuddenDeaths.Add(type);
                break;
            }
        }
    }

    public void RetractSuddenDeath(bool fastRetract)
    {
        // Needs Start to have filled _suddenDeaths. Each of these three methods calls every hazard
        // and then clears the active list, so any type can fire again.
        foreach (ISuddenDeath suddenDeath in _suddenDeaths)
        {
            suddenDeath.Retract(fastRetract);
        }

        _activeSuddenDeaths.Clear();
    }

    public void StopSuddenDeath()
    {
        foreach (ISuddenDeath suddenDeath in _suddenDeaths)
        {
            suddenDeath.Stop();
        }

        _activeSuddenDeaths.Clear();
    }

    public void ResetSuddenDeath()
    {
        foreach (ISuddenDeath suddenDeath in _suddenDeaths)
        {
            suddenDeath.Reset();
        }

        _activeSuddenDeaths.Clear();
    }

    public List<Vector3> GetFreeSpawnPositions()
    {
        // Copies the list so the hazards' filtering never alters the stored spawn positions.
        List<Vector3> freeSpawnPositions = new List<Vector3>(_spawnPositions);
        foreach (ISuddenDeath suddenDeath in _suddenDeaths)
        {
            // Each hazard receives the previous hazard's output, in the order of suddenDeathTypes.
            freeSpawnPositions = suddenDeath.GetFreeSpawnPositions(freeSpawnPositions);
        }
        return freeSpawnPositions;
    }

    /// <summary>
    /// Adds a new component on each call. In the GetComponent cases, a type listed twice yields the
    /// first component of that class for both entries, whereas the water cases return the component
    /// they just added.
    /// </summary>
    private ISuddenDeath AddSuddenDeath(Utils.SuddenDeathType type)
    {
        switch (type)
        {
            case Utils.SuddenDeathType.Water:
                return gameObject.AddComponent<SuddenDeathWater>();

            case Utils.SuddenDeathType.Asteroids:
                gameObject.AddComponent<SuddenDeathAsteroids>();
                return GetComponent<SuddenDeathAsteroids>();

            case Utils.SuddenDeathType.Spikes:
                gameObject.AddComponent<SuddenDeathSpikes>();
                return GetComponent<SuddenDeathSpikes>();

            case Utils.SuddenDeathType.StaticWater:
                SuddenDeathWater water = gameObject.AddComponent<SuddenDeathWater>();
                // Static water is an ordinary water component with its isStatic flag set.
                water.isStatic = true;
                return water;

            case Utils.SuddenDeathType.Volcano:
                gameObject.AddComponent<SuddenDeathVolcano>();
                return GetComponent<SuddenDeathVolcano>();

            case Utils.SuddenDeathType.Cows:
                gameObject.AddComponent<SuddenDeathCows>();
                return GetComponent<SuddenDeathCows>();

            case Utils.SuddenDeathType.Football:
                gameObject.AddComponent<SuddenDeathFootball>();
                return GetComponent<SuddenDeathFootball>();

            case Utils.SuddenDeathType.Mine:
                gameObject.AddComponent<SuddenDeathMines>();
                return GetComponent<SuddenDeathMines>();

            case Utils.SuddenDeathType.Tyres:
                gameObject.AddComponent<SuddenDeathTyres>();
                return GetComponent<SuddenDeathTyres>();

            case Utils.SuddenDeathType.RandomItems:
                gameObject.AddComponent<SuddenDeathRandomItems>();
                return GetComponent<SuddenDeathRandomItems>();

            case Utils.SuddenDeathType.Penguins:
                gameObject.AddComponent<SuddenDeathPenguins>();
                return GetComponent<SuddenDeathPenguins>();

            case Utils.SuddenDeathType.Rockets:
                gameObject.AddComponent<SuddenDeathRockets>();
                return GetComponent<SuddenDeathRockets>();

            case Utils.SuddenDeathType.Lanterns:
                gameObject.AddComponent<SuddenDeathLanterns>();
                return GetComponent<SuddenDeathLanterns>();

            // Unknown types fall back to water. Because this uses GetComponent, an existing water
            // component is returned if one was added earlier.
            default:
                Debug.LogError("Unsupported SuddenDeath Type: " + type);
                Debug.LogError("Adding water instead..");
                gameObject.AddComponent<SuddenDeathWater>();
                return GetComponent<SuddenDeathWater>();
        }
    }
}

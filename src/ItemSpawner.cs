/*
 * Spawns at most one random level item at this object's position at scene start. A SpawnerType
 * picks one of the built-in tables that InitValues fills, unless useCustomSpawnerType keeps the
 * inspector's items and chance instead. InitValues must run before RunSpawner, which copies the
 * chosen table into items, rolls the chance, makes a weighted pick, resolves a generic prop by
 * arena theme and loads the prefab from Resources. In multiplayer only the server initializes and
 * spawns, and only after every client is ready; SpawnObject then network-spawns the item.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Utils;

public class ItemSpawner : MonoBehaviour
{
    /// <summary>
    /// RandomBasicProp stands for a prop chosen afterwards by arena theme; unlike the other
    /// entries, it has no prefab of its own.
    /// </summary>
    public enum SpawnableItems
    {
        RandomBasicProp,
        Mine,
        Ramp,
        Penguin,
        RocketRamp,
        BeamPlatformPush,
        BeamPlatformPull,
        FireworkCannon,
        SmallTyre,
        BigTyre,
        WoodenBoxLarge,
        WoodenBoxSmall,
        Cone,
        DinoSkull,
        DinoBone,
        SnowBallBig,
        SnowBallSmall,
        SteelDrum
    }

    /// <summary>
    /// Each value gets an entry in premadeSpawners from InitValues, and that entry sets the value's
    /// chance and item mix.
    /// </summary>
    public enum SpawnerType
    {
        Default,
        Epic,
        Rare,
        Mines,
        MinesAndSmallTyres,
        Penguin,
        RarePenguin,
        Ramp,
        RareMines,
        RampBeamPush,
        AllRamps,
    }

    [System.Serializable]
    public class SpawnableInfo {
        public SpawnableItems type;
        public float angle;
        public float weight = 10f;

        /// <summary>
        /// Lets InitValues build entries inline; angle defaults to 0, which means no rotation.
        /// </summary>
        public SpawnableInfo(SpawnableItems type, float weight, float angle = 0) { 
            this.type = type;
            this.weight = weight;
            this.angle = angle;
        }
    }

    [System.Serializable]
    public class SpawnerTypeData
    {
        public SpawnableInfo[] info;
        /// <summary>
        /// Copied into chanceToSpawnSomething when the preset is used.
        /// </summary>
        public float changeToSpawnSomething = 1f;
    }

    public SpawnerType spawnerType;
    /// <summary>
    /// When true, RunSpawner keeps the inspector's items and chance instead of loading the
    /// spawnerType preset.
    /// </summary>
    public bool useCustomSpawnerType;

    /// <summary>
    /// Overwritten by the preset in RunSpawner unless useCustomSpawnerType is set.
    /// </summary>
    public SpawnableInfo[] items;
    public float chanceToSpawnSomething = 1f;

    /// <summary>
    /// Filled once per instance by InitValues; Dictionary.Add throws on a repeated key, so a second
    /// call would fail.
    /// </summary>
    private Dictionary<SpawnerType, SpawnerTypeData> premadeSpawners = new Dictionary<SpawnerType, SpawnerTypeData>();

    private float _currentAngle;

    private void Start()
    {
        // GetInt returns 0 for a missing key, so spawning is off unless the pref is exactly 1.
        int randomObjectsEnabled = PlayerPrefs.GetInt("RandomObjectsEnabled");
        if(randomObjectsEnabled != 1)
        {
            return;
        }
        if(Debug.isDebugBuild && GameManager.Instance.randomItemsDisabledInDebug)
        {
            return;
        }

        if (GameManager.Instance.matchSettings.gameMode == GameMode.Multiplayer) {
            StartCoroutine(HandleMultiplayerSpawning());
        } else {
            // The presets must exist before RunSpawner looks one up.
            InitValues();
            RunSpawner();
        }
    }

    IEnumerator HandleMultiplayerSpawning() {
        // On clients the coroutine ends at once: they neither build presets nor spawn.
        if (NetworkServer.active) {
            InitValues();

            // Polls each frame until no client player still has readyForLevelItems set to false.
            while (MyNetworkManager.ClientPlayers.Where(x => x.readyForLevelItems == false).Any()) {
                yield return null;
            }

            // Clears the flags after use, so a later wait starts again from not-ready.
            MyNetworkManager.ClientPlayers.ForEach(x => x.readyForLevelItems = false);

            RunSpawner();
        }
    }

    private void RunSpawner()
    {
        if (!useCustomSpawnerType)
        {
            // Looks up the preset on each run; every SpawnerType value has an entry, so the lookup
            // succeeds once InitValues has run.
            items = premadeSpawners[spawnerType].info;
            chanceToSpawnSomething = premadeSpawners[spawnerType].changeToSpawnSomething;
        }
        float roll = UnityEngine.Random.Range(0f, 1f);
        // A roll in [0,1] above the chance skips spawning: Epic's 0.075 passes about 7.5% of the
        // time, and a chance of 1 always passes.
        if(roll > chanceToSpawnSomething)
        {
            return;
        }

        if(items.Length == 0)
        {
            return;
        }

        // This default is kept only if the cumulative loop below never goes past the choice.
        SpawnableItems spawnedItem = SpawnableItems.Mine;
        float totalWeight = 0f;

        foreach (var item in items)
        {
            totalWeight += item.weight;
        }

        // If all items weight are set to 0, no weight are defined, pick a random element from the array
        if (totalWeight <= 0)
        {
            int idx = UnityEngine.Random.Range(0, items.Length);
            spawnedItem = items[idx].type;
            _currentAngle = items[idx].angle;
        }
        else
        {
            // Weights are relative, not fractions. RampBeamPush sums to 1.4, and a choice of 1.0
            // passes Mine at 0.3 and Ramp at 0.9, then lands on BeamPlatformPush at 1.4. So Ramp's
            // share is 0.6/1.4, about 43%.
            float spawnChoice = UnityEngine.Random.Range(0f, totalWeight);
            totalWeight = 0f;
            for (int i = 0; i < items.Length; ++i)
            {
                totalWeight += items[i].weight;
                if (totalWeight > spawnChoice)
                {
                    spawnedItem = items[i].type;
                    _currentAngle = items[i].angle;
                    break;
                }
            }
        }

        // Resolved after the pick, so the prop keeps the angle stored for the chosen entry.
        if (spawnedItem == SpawnableItems.RandomBasicProp)
        {
            spawnedItem = SwitchToBasicProp();
        }

        switch (spawnedItem)
        {
            case SpawnableItems.Penguin:
                SpawnObject(Resources.Load<GameObject>("Level Items/Penguin"));
                break;

            case SpawnableItems.Mine:
                SpawnObject(Resources.Load<GameObject>("Level Items/Mine"));
                break;

            case SpawnableItems.Ramp:
                SpawnObject(Resources.Load<GameObject>("Level Items/Ramp"));
                break;

            case SpawnableItems.SmallTyre:
                SpawnObject(Resources.Load<GameObject>("Level Items/LooseTyreSmall"));
                break;

            case SpawnableItems.BigTyre:
                SpawnObject(Resources.Load<GameObject>("Level Items/LooseTyreBig"));
                break;

            case SpawnableItems.BeamPlatformPush:
                SpawnObject(Resources.Load<GameObject>("Level Items/BeamPlatform"));
                break;

            case SpawnableItems.BeamPlatformPull:
                SpawnObject(Resources.Load<GameObject>("Level Items/BeamPlatformPull"));
                break;
            case SpawnableItems.WoodenBoxLarge:
                SpawnObject(Resources.Load<GameObject>("Level Items/WoodenBoxLarge"));
                break;
            case SpawnableItems.WoodenBoxSmall:
                SpawnObject(Resources.Load<GameObject>("Level Items/WoodenBoxSmall"));
                break;
            case SpawnableItems.Cone:
                SpawnObject(Resources.Load<GameObject>("Level Items/Cone"));
                break;
            case SpawnableItems.SnowBallBig:
                SpawnObject(Resources.Load<GameObject>("Level Items/SnowBallBig"));
                break;
            case SpawnableItems.SnowBallSmall:
                SpawnObject(Resources.Load<GameObject>("Level Items/SnowBallSmall"));
                break;
            case SpawnableItems.DinoBone:
                SpawnObject(Resources.Load<GameObject>("Level Items/DinoBone"));
                break;
            case SpawnableItems.DinoSkull:
                SpawnObject(Resources.Load<GameObject>("Level Items/DinoSkull"));
                break;
            case SpawnableItems.SteelDrum:
                SpawnObject(Resources.Load<GameObject>("Level Items/SteelDrum"));
                break;
            
            // Skipped in multiplayer, so under AllRamps a RocketRamp pick there (0.5 of 1.9)
            // spawns nothing.
            case SpawnableItems.RocketRamp:
                if (GameManager.Instance.matchSettings.gameMode != GameMode.Multiplayer)
                {
                    SpawnObject(Resources.Load<GameObject>("Level Items/RampRocket"));
                }
                break;

            case SpawnableItems.FireworkCannon:
                if (GameManager.Instance.matchSettings.gameMode != GameMode.Multiplayer)
                {
                    SpawnObject(Resources.Load<GameObject>("Level Items/FireworkCannon"));
                }
                break;
        }
    }

    private SpawnableItems SwitchToBasicProp()
    {
        int pick = 0;
        // Requires an Arena on this object or on a parent; within a theme, each roll value is
        // equally likely.
        Arena arena = GetComponentInParent<Arena>();

        switch (arena.theme)
        {
            case LevelTheme.Winter:
                pick = UnityEngine.Random.Range(0, 2);
                if (pick == 0) return SpawnableItems.SnowBallBig;
                if (pick == 1) return SpawnableItems.SnowBallSmall;
                break;
            case LevelTheme.Dinosaurs:
                pick = UnityEngine.Random.Range(0, 2);
                if (pick == 0) return SpawnableItems.DinoBone;
                if (pick == 1) return SpawnableItems.DinoSkull;
                break;
            case LevelTheme.Robots:
                pick = UnityEngine.Random.Range(0, 5);
                if (pick == 0) return SpawnableItems.SmallTyre;
                if (pick == 1) return SpawnableItems.BigTyre;
                // SteelDrum holds two of the five roll values, so Robots arenas get it 40% of the
                // time.
                if (pick == 2) return SpawnableItems.SteelDrum;
                if (pick == 3) return SpawnableItems.SteelDrum;
                if (pick == 4) return SpawnableItems.Cone;
                break;
            default:
                pick = UnityEngine.Random.Range(0, 5);
                if (pick == 0) return SpawnableItems.SmallTyre;
                if (pick == 1) return SpawnableItems.BigTyre;
                if (pick == 2) return SpawnableItems.WoodenBoxLarge;
                if (pick == 3) return SpawnableItems.WoodenBoxSmall;
                if (pick == 4) return SpawnableItems.Cone;
                break;
        }
        // Every path must return a value, and each range above returns before reaching this line.
        return SpawnableItems.SmallTyre;
    }

    private void SpawnObject(GameObject prefab)
    {
        Quaternion rotation = Quaternion.identity;
        // Zero keeps the identity rotation; any other angle turns the item about Z, in degrees.
        if (_currentAngle != 0.0f)
        {
            rotation = Quaternion.Euler(new Vector3(0f, 0f, _currentAngle));
        }

        GameObject spawnedObject = Instantiate(prefab, transform.position, rotation);
        // Parented to the spawner, so it follows the spawner and is destroyed with it.
        spawnedObject.transform.parent = transform;
        if (GameManager.Instance.matchSettings.gameMode == GameMode.Multiplayer) {
            // The network components are added to the instance, not to the loaded prefab, before
            // it is registered and spawned.
            spawnedObject.AddComponent<SyncTransform>();
            spawnedObject.AddComponent<NetworkIdentity>();

            // The asset ID comes from the prefab name, so all instances of one prefab share it.
            ClientScene.RegisterPrefab(spawnedObject, NetworkHash128.Parse("LevelObject/" + prefab.name));
            NetworkServer.Spawn(spawnedObject);
        }
    }


    /// <summary>
    /// Builds every preset table. Call it once, before RunSpawner, because adding the same key
    /// again throws.
    /// </summary>
    private void InitValues() {
        SpawnerTypeData Default = new SpawnerTypeData();
        // Default uses a 50% roll, then Mine 0.6 and prop 0.4, so a mine appears 30% of the time
        // overall.
        Default.changeToSpawnSomething = .5f;
        Default.info = new SpawnableInfo[]
        {
            new SpawnableInfo(SpawnableItems.Mine, .6f),
            new SpawnableInfo(SpawnableItems.RandomBasicProp, .4f),
        };
        premadeSpawners.Add(SpawnerType.Default, Default);

        SpawnerTypeData Mines = new SpawnerTypeData();
        Mines.changeToSpawnSomething = .5f;
        Mines.info = new SpawnableInfo[]
        {
            new SpawnableInfo(SpawnableItems.Mine, 1),
        };
        premadeSpawners.Add(SpawnerType.Mines, Mines);

        SpawnerTypeData RareMines = new SpawnerTypeData();
        // The same single-mine table as Mines, with a 20% chance instead of 50%.
        RareMines.changeToSpawnSomething = .2f;
        RareMines.info = new SpawnableInfo[]
        {
            new SpawnableInfo(SpawnableItems.Mine, 1),
        };
        premadeSpawners.Add(SpawnerType.RareMines, RareMines);

        SpawnerTypeData MinesAndTyres = new SpawnerTypeData();
        MinesAndTyres.changeToSpawnSomething = .3f;
        MinesAndTyres.info = new SpawnableInfo[]
        {
            new SpawnableInfo(SpawnableItems.Mine, .6f),
            new SpawnableInfo(SpawnableItems.SmallTyre, .4f)
        };
        premadeSpawners.Add(SpawnerType.MinesAndSmallTyres, MinesAndTyres);

        SpawnerTypeData Ramp = new SpawnerTypeData();
        Ramp.changeToSpawnSomething = .5f;
        Ramp.info = new SpawnableInfo[]
        {
            new SpawnableInfo(SpawnableItems.Mine, .3f),
            new SpawnableInfo(SpawnableItems.Ramp, .7f)
        };
        premadeSpawners.Add(SpawnerType.Ramp, Ramp);

        SpawnerTypeData Rare = new SpawnerTypeData();
        Rare.changeToSpawnSomething = .2f;
        Rare.info = new SpawnableInfo[]
        {
            new SpawnableInfo(SpawnableItems.Mine, .6f),
            new SpawnableInfo(SpawnableItems.RandomBasicProp, .4f),
        };
        premadeSpawners.Add(SpawnerType.Rare, Rare);

        SpawnerTypeData Epic = new SpawnerTypeData();
        Epic.changeToSpawnSomething = .075f;
        Epic.info = new SpawnableInfo[]
        {
            new SpawnableInfo(SpawnableItems.Mine, .6f),
            new SpawnableInfo(SpawnableItems.RandomBasicProp, .4f),
        };
        premadeSpawners.Add(SpawnerType.Epic, Epic);

        SpawnerTypeData Penguin = new SpawnerTypeData();
        Penguin.changeToSpawnSomething = .5f;
        Penguin.info = new SpawnableInfo[]
        {
            new SpawnableInfo(SpawnableItems.Mine, .25f),
            new SpawnableInfo(SpawnableItems.Penguin, .75f)
        };
        premadeSpawners.Add(SpawnerType.Penguin, Penguin);

        SpawnerTypeData PenguinRare = new SpawnerTypeData();
        PenguinRare.changeToSpawnSomething = .2f;
        PenguinRare.info = new SpawnableInfo[]
        {
            new SpawnableInfo(SpawnableItems.Mine, .25f),
            new SpawnableInfo(SpawnableItems.Penguin, .75f)
        };
        premadeSpawners.Add(SpawnerType.RarePenguin, PenguinRare);
        SpawnerTypeData RampBeamPush = new SpawnerTypeData();
        // RampBeamPush and AllRamps share a 66% chance; AllRamps adds RocketRamp on top of the
        // same three entries.
        RampBeamPush.changeToSpawnSomething = .66f;
        RampBeamPush.info = new SpawnableInfo[]
        {
            new SpawnableInfo(SpawnableItems.Mine, .3f),
            new SpawnableInfo(SpawnableItems.Ramp, .6f),
            new SpawnableInfo(SpawnableItems.BeamPlatformPush, .5f)
        };
        premadeSpawners.Add(SpawnerType.RampBeamPush, RampBeamPush);

        SpawnerTypeData AllRamps = new SpawnerTypeData();
        AllRamps.changeToSpawnSomething = .66f;
        AllRamps.info = new SpawnableInfo[]
        {
            new SpawnableInfo(SpawnableItems.Mine, .3f),
            new SpawnableInfo(SpawnableItems.Ramp, .6f),
            new SpawnableInfo(SpawnableItems.BeamPlatformPush, .5f),
            new SpawnableInfo(SpawnableItems.RocketRamp, .5f)
        };
        premadeSpawners.Add(SpawnerType.AllRamps, AllRamps);
    }
}

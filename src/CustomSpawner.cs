/*
 * Spawns at most one random level item at this object's position when the scene starts, and only
 * if random objects are enabled in player prefs. Start picks the path: single-player spawns at
 * once, while multiplayer hands off to a coroutine that spawns only on the server after every
 * client is ready. RunSpawner rolls against chanceToSpawnSomething, makes a weighted pick from
 * items, resolves a generic prop by arena theme and loads the matching prefab from Resources. The
 * chosen entry's angle is kept in _currentAngle for SpawnObject, which parents the new object here
 * and network-spawns it in multiplayer.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Utils;

public class CustomSpawner : MonoBehaviour
{
    /// <summary>
    /// Unity stores enum fields as their integer values, so entry order fixes what saved inspector
    /// data means; RandomBasicProp is a placeholder that is resolved later by theme.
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
        SnowBallSmall
    }

    [System.Serializable]
    public class SpawnableInfo {
        public SpawnableItems type;
        public float angle;
        /// <summary>
        /// A relative weight, not a percentage: only its share of the array's total counts.
        /// </summary>
        public float weight = 10f;
    }

    public SpawnableInfo[] items;
    /// <summary>
    /// Compared with a roll in [0,1]: a value of 1 always proceeds, and 0.25 proceeds about a
    /// quarter of the time.
    /// </summary>
    public float chanceToSpawnSomething = 1f;

    /// <summary>
    /// Set by RunSpawner's pick and read by SpawnObject, so it must be assigned before each spawn.
    /// </summary>
    private float _currentAngle;

    private void Start()
    {
        // GetInt returns 0 for a missing key, so spawning stays off until the pref is set to
        // exactly 1.
        int randomObjectsEnabled = PlayerPrefs.GetInt("RandomObjectsEnabled");
        if (randomObjectsEnabled != 1)
        {
            return;
        }
        if (Debug.isDebugBuild && GameManager.Instance.randomItemsDisabledInDebug)
        {
            return;
        }

        if (GameManager.Instance.matchSettings.gameMode == GameMode.Multiplayer) {
            StartCoroutine(HandleMultiplayerSpawning());
        } else {
            RunSpawner();
        }
    }

    IEnumerator HandleMultiplayerSpawning() {
        if (NetworkServer.active) {
            // Waits one frame at a time until every client player reports that it is ready for
            // level items.
            while (MyNetworkManager.ClientPlayers.Where(x => x.readyForLevelItems == false).Any()) {
                yield return null;
            }

            // Resets the flags so the next wait starts again from not-ready.
            MyNetworkManager.ClientPlayers.ForEach(x => x.readyForLevelItems = false);

            RunSpawner();
        }
    }

    private void RunSpawner()
    {
        float roll = UnityEngine.Random.Range(0f, 1f);
        if (roll > chanceToSpawnSomething)
        {
            return;
        }

        if (items.Length == 0)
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
            // A cumulative pick: weights 10 and 30 give a total of 40. A choice of 25 passes the
            // first item at 10 and stops at the second at 40, so the second item wins three times
            // in four.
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

        // Resolved after the pick, so a generic prop still uses the chosen entry's angle.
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
            
            // In multiplayer this case spawns nothing, so the earlier roll is used up with no
            // item.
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
        Arena arena = GetComponentInParent<Arena>();

        // Requires an Arena on this object or on a parent; within each theme, every prop is
        // equally likely.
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
        // A zero angle keeps the identity rotation; any other angle rotates the item about Z, the
        // only axis that turns it in 2D.
        if (_currentAngle != 0.0f)
        {
            rotation = Quaternion.Euler(new Vector3(0f, 0f, _currentAngle));
        }

        GameObject spawnedObject = Instantiate(prefab, transform.position, rotation);
        // Parenting keeps the item under the spawner, so it moves with the spawner and is
        // destroyed with it.
        spawnedObject.transform.parent = transform;
        if (GameManager.Instance.matchSettings.gameMode == GameMode.Multiplayer) {
            spawnedObject.AddComponent<SyncTransform>();
            spawnedObject.AddComponent<NetworkIdentity>();

            // The asset ID is built from the prefab name, so each kind of item gets one ID shared
            // by all its instances.
            ClientScene.RegisterPrefab(spawnedObject, NetworkHash128.Parse("LevelObject/" + prefab.name));
            NetworkServer.Spawn(spawnedObject);
        }
    }
}

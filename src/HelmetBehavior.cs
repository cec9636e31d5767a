/*
 * Decides when a car's driver dies through its helmet and reports that death once to the scene
 * manager. Awake caches layers and the parent car, and Start reads the active mission and game
 * mode to make the helmet invisible or immune. Deaths come from falling below a kill height in
 * Update, from collisions with objects outside the own car, and from water unless the car is an
 * upright water vehicle. Each of these paths ends in KillPlayer, which flags both the helmet and
 * the car as dead. In Multiplayer mode only the server instance may trigger a death.
 */
using UnityEngine;
using UnityEngine.Networking;
using Serializer;

public class HelmetBehavior : MonoBehaviour
{
    public Vector2 jointPosition = new Vector2(0.03670646f, -0.2150278f);
    public int helmetID = -1;
    public bool addJointAutomatically = true;
    /// <summary>
    /// When true, OnCollisionEnter2D ignores every collision, but water and the kill height can
    /// still kill.
    /// </summary>
    public bool _immuneHelmet = false;

    private BaseScene _sceneScript;
    private Transform _myTransform;
    /// <summary>
    /// Set once by KillPlayer and never cleared here, so it blocks further death reports, for
    /// example while a broken helmet keeps bouncing on the ground.
    /// </summary>
    protected bool _isHit = false;
    private int _waterLayer;
    private int _asteroidLayer;
    private int _ufoLayer;

    // The car this helmet sits on
    protected CarBehavior _car = null;

    private float _killZoneHeight;

    private bool _isServer;

    private void Awake()
    {
        _waterLayer = LayerMask.NameToLayer("Water");
        _asteroidLayer = LayerMask.NameToLayer("Asteroids");
        _ufoLayer = LayerMask.NameToLayer("Ufo");
        _myTransform = GetComponent<Transform>();
        // The helmet must be a direct child of the car object, so a helmet without a parent throws
        // here.
        _car = _myTransform.parent.gameObject.GetComponent<CarBehavior>();
    }

    protected virtual void Start()
    {
        _isServer = NetworkServer.active;

        GameManager gman = GameManager.Instance;

        // Update kills the player below this Y position, which lies half the level height below
        // the origin, raised by the minimum water level.
        _killZoneHeight = -Utils.GlobalConstants.LevelHeightInPixels / 2f + Utils.GlobalConstants.DefaultMinWaterLevel;

        _sceneScript = GameObject.Find(Loader.SCENE_MANAGER_NAME).GetComponent<BaseScene>();

        // An invisible helmet on the human car gets a fully transparent colour and a disabled
        // collider, so it can no longer register collisions.
        if(gman.currentMission != null && gman.currentMission.active && gman.currentMission.useInvisibleHelmetForP1 && !_car.AIControlled)
        {
            GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0);
            GetComponent<Collider2D>().enabled = false;


        }

        //--- Mission with invisible helmet for player2

        else if (gman.currentMission != null && gman.currentMission.active && gman.currentMission.useInvisibleHelmetForP2 && _car.AIControlled)
        {
            GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0);
            GetComponent<Collider2D>().enabled = false;

            // For the AI car the helmet's child objects are hidden as well.
            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(false);
            }

        }

        // Immunity comes from the mission per player number and always from both Football modes.
        // Nothing here clears it, so any one source is enough.
        if (gman.currentMission != null && gman.currentMission.active && gman.currentMission.useImmuneHelmetP1 && _car.GetPlayer() == 1)
        {
            _immuneHelmet = true;
        }

        if(gman.currentMission != null && gman.currentMission.active && gman.currentMission.useImmuneHelmetP2 && _car.GetPlayer() == 2)
        {
            _immuneHelmet = true;
        }

        if (gman.matchSettings.gameMode == Utils.GameMode.Football)
        {
            _immuneHelmet = true;
        }

        //Mp mode
        if (NetworkClient.active && gman.multiplayerSettings.multiplayerMode == GameManager.MultiplayerMode.Football)
        {
            _immuneHelmet = true;
        }
    }

    protected virtual void Update()
    {
        // Checked every frame, so a helmet that falls out of the level dies even without touching
        // anything.
        if (_myTransform.position.y < _killZoneHeight)
        {
            KillPlayer();
        }
    }

    protected virtual void OnCollisionEnter2D(Collision2D collision)
    {
        if (_sceneScript == null)
            return;

        if (!_immuneHelmet)
        {
          
            // A finished round or an earlier death ends processing before any stats are counted.
            if (_isHit || _sceneScript.roundOver)
            {
                return; //don't do again collision if helmet is already broken (it bounces on ground)
            }

            // Multiplayer clients leave the decision to the server.
            if (GameManager.Instance.matchSettings.gameMode == Utils.GameMode.Multiplayer && !_isServer)
            {
                return;
            }

            GameObject collidingObject = collision.gameObject;
            // An object at the top of the scene has no parent, and so no car.
            CarBehavior objectsCarBehavior = collidingObject.transform.parent != null ? collidingObject.transform.parent.GetComponent<CarBehavior>() : null;

            // Parts of a car that is already dead can no longer kill.
            if (objectsCarBehavior != null && !objectsCarBehavior.alive)
            {
                return;
            }

            // Parts of the own car are ignored unless they are props or detached parts, such as a
            // wheel that has come off.
            if ((collidingObject.transform.parent != _myTransform.parent || collidingObject.tag.Equals("Prop") || collidingObject.tag.Equals("DetachedPart")))

            {
                // Update stats

                if (collidingObject.layer == _asteroidLayer)
                {
                    UpdateStats(_asteroidLayer);
                }
                else if (collidingObject.layer == _ufoLayer)
                {
                    UpdateStats(_ufoLayer);
                }

                //shot by player1
                BulletBehaviour hitByBullet = collidingObject.GetComponent<BulletBehaviour>();
                // A player 1 bullet that hits player 1's own helmet sets the ShootSelf
                // achievement, and one that hits the other helmet counts a headshot. Demo mode
                // counts neither.
                if (hitByBullet != null && !GameManager.Instance.matchSettings.demoMode && hitByBullet.owner != null && hitByBullet.owner.GetPlayer() == 1)
                {
                    if (_car.GetPlayer() == 1)
                    {
                        GameManager.Instance.AchievementManager.SetAchievementValue(AchievementManager.AchievementType.ShootSelf, 1);
                    }
                    else
                    {
                        if (!GameManager.Instance.matchSettings.demoMode)
                        {
                            GameManager.Instance.PlayerData.statistics.Headshots++;        
                        }
                    }

                }

                //get hit by player1 mine
                Mine mine = collidingObject.GetComponent<Mine>();
                if (mine != null && !_car.AIControlled && !GameManager.Instance.matchSettings.demoMode)
                {
                      GameManager.Instance.AchievementManager.SetAchievementValue(AchievementManager.AchievementType.HitByMine, 1);
                }
                // Two colliding helmets kill each other: the other helmet dies here unless it is
                // immune, and this one dies below.
                if (collidingObject.tag == "Helmet" && collidingObject.GetComponent<HelmetBehavior>() != null && !collidingObject.GetComponent<HelmetBehavior>()._immuneHelmet)
                {
                    collidingObject.GetComponent<HelmetBehavior>().KillPlayer();
                }
                // Records the colliding object's name, without the clone suffix, as the cause of
                // death.
                GameManager.Instance.EveryplayManager.metadata.deathBy = collidingObject.name.Replace("(Clone)", "");
                KillPlayer();
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (_sceneScript == null)
            return;

        if (_isHit || _sceneScript.roundOver)
        {
            return;
        }

        if (other.gameObject.layer == _waterLayer)
        {
            HitWater();
        }
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        // Water vehicle is still on water
        if (other.gameObject.layer == _waterLayer && _car.isWaterVehicle && IsHitAngleTooSteep() && !_isHit)
        {
            // Catches a water vehicle that tips over while it is still in the water, which the
            // enter trigger alone would miss.
            KillPlayer();
        }
    }

    public virtual void KillPlayer()
    {
        if (GameManager.Instance.matchSettings.gameMode == Utils.GameMode.Multiplayer && !_isServer)
        {
            return;
        }

        // _isHit makes the HelmetHit report happen only once. Setting alive to false also ends
        // loops that run while the car lives, such as the turret's firing loop.
        if (!_isHit && !_sceneScript.roundOver)
        {
            _sceneScript.HelmetHit(_car.GetPlayer(), _car.AIControlled, gameObject);
            _car.alive = false;
            _isHit = true;
        }
    }

    private void HitWater()
    {
        // Player is hitting water
           if (!_car.isWaterVehicle || IsHitAngleTooSteep())
           {

                // Reached when a non-water vehicle touches water or a water vehicle enters it
                // upside down.
                UpdateStats(_waterLayer);
                GameManager.Instance.EveryplayManager.metadata.deathBy = "Water";
                KillPlayer();
            }
    }

    private bool IsHitAngleTooSteep()
    {
        Vector3 rotation = transform.rotation.eulerAngles;

        // eulerAngles.z lies in 0 to 360, so the open range from 90 to 270 means the helmet is
        // turned more than a quarter turn either way. For example, 180 counts as steep, while 45
        // and 300 do not.
        if (rotation.z > 90 && rotation.z < 270)
        {
            return true;
        }

        return false;
    }

    private void UpdateStats(int killedByLayer)
    {
            // Personal statistics are kept only for the human car. Each layer maps to one counter
            // or achievement, and any other layer logs an error.
            if (!_car.AIControlled)
            {
                GameManager gman = GameManager.Instance;

                if (gman != null)
                {
                    if (killedByLayer == _asteroidLayer)
                    {
                        gman.PlayerData.statistics.KilledByMeteor++;
                        Debug.Log("updated killed by meteor stat");
                    }
                    else if (killedByLayer == _waterLayer)
                    {
                        gman.PlayerData.statistics.KilledByWater++;
                        Debug.Log("updated killed by water stat");
                    }
                    
                    else if (killedByLayer == _ufoLayer)
                    {
                        gman.AchievementManager.SetAchievementValue(AchievementManager.AchievementType.HitByUfo, 1);
                    }

                    else
                    {
                        Debug.LogError("ERROR!: Couldn't update stats");
                        return;
                    }
                }
            }
            else
            {     
                // Player 2 is hit with helmet
                if (!GameManager.Instance.matchSettings.demoMode && killedByLayer == _waterLayer)
                {
                    // For the AI car only water deaths outside demo mode count, and they go toward
                    // the current daily challenge if one exists.
                    if (GameManager.Instance.CurrentDailyChallenge != null)
                    {
                        GameManager.Instance.CurrentDailyChallenge.IncreaseConditionTypeBy(Mission.EndConditionType.WaterKills, 1);
                    }
                }
            }
    }
}

/*
 * Steers an AI car by returning -1, 0 or 1 from each GetControl call. The choice depends on the
 * nearest opponent's helmet position and on the car body's rotation. The constructor fills the
 * opponent list from the given cars and subscribes to BaseScene's CarAdded and CarRemoved events
 * to keep that list current, and Destroy undoes the subscription. In the air the car levels
 * itself. On the ground it chooses between steering when the opponent is close and above, hiding
 * under a larger opponent, a timed back-and-forth tactic and a take-down manoeuvre. Its timers
 * persist between calls, so the result depends on earlier calls as well as the current frame.
 */
using UnityEngine;
using System.Collections.Generic; 

public class AIController : ICarController
{
    private GameObject myGameObject;
    /// <summary>
    /// Helmet rigidbody, whose position is the reference point for every distance and left/right
    /// comparison in GetControl.
    /// </summary>
    private Rigidbody2D myHead;
    private CarBehavior myCarBehaviour;
    private Rigidbody2D myBody;
    /// <summary>
    /// Holds only other players' cars, as filtered by CarAdded and kept current by the scene
    /// events.
    /// </summary>
    private List<CarBehavior> opponentCarBehaviours;

    private float startMovingDelay;
    private string levelType = string.Empty;
    /// <summary>
    /// Degrees, compared against Rigidbody2D.rotation: the steering branches fire only while
    /// rotation stays within ±40, and the flip branch at the end of GetControl starts past ±50 (40
    /// plus the 10 tolerance).
    /// </summary>
    private float flippingAngle = 40.0f;
    private float flippingTolerance = 10.0f;
    private float onAirStabilizeAngle = 20.0f;
    private float levelAngle = 2.0f;

    /// <summary>
    /// Stored squared so it can be compared with SqrMagnitude without a square root; 60 units by
    /// default.
    /// </summary>
    private float opponentCloseDistanceSq = 60.0f * 60.0f;
    private float _closeOpponentTimer;
    private float _tacticTimer;
    /// <summary>
    /// takeDownDirection records which way the body last passed the flip threshold, and
    /// takeDownTimer accumulates time spent past it; at takeDownTime (0.5 s) GetControl switches to
    /// steering the car back toward level.
    /// </summary>
    private float takeDownDirection;
    private float takeDownTimer;
    private float takeDownTime = 0.5f;
    private int framesPerControl = 2;
    private int controlFrame = 0;

    /// <summary>
    /// The owner must carry a CarBehavior whose Helmet and Body are set; existing cars go through
    /// CarAdded so they are filtered the same way as cars added later.
    /// </summary>
    public AIController(GameObject owner, List<CarBehavior> cars, string levelType)
    {
        myGameObject = owner;
        myCarBehaviour = owner.GetComponent<CarBehavior>();
        myHead = myCarBehaviour.Helmet;
        myBody = myCarBehaviour.Body;
        this.levelType = levelType;

        opponentCarBehaviours = new List<CarBehavior>(1);

        for (int i = 0; i < cars.Count; i++)
        {
            CarAdded(cars[i]);
        }   

        // Static event subscriptions keep this controller reachable from BaseScene until Destroy
        // removes them.
        BaseScene.CarAdded += CarAdded;
        BaseScene.CarRemoved += CarRemoved;
    }

    /// <summary>
    /// A linear scan picks the opponent with the smallest squared helmet distance; an opponent
    /// without a helmet counts as standing at the origin, and with no opponents bestTarget stays
    /// null and bestTargetPos stays zero.
    /// </summary>
    public float GetControl()
    {
        Vector3 myPosition = myHead.position;

        Vector3 bestTargetPos = Vector3.zero;
        float bestDistance = float.MaxValue;
        CarBehavior bestTarget = null;

        for (int i = 0; i < opponentCarBehaviours.Count; i++)
        {
            Vector3 targetPos = Vector3.zero;
            if (opponentCarBehaviours[i].Helmet != null)
            {
                targetPos = opponentCarBehaviours[i].Helmet.position;
            }
            float distanceSq = Vector3.SqrMagnitude(targetPos - myPosition);
            if (distanceSq < bestDistance)
            {
                bestDistance = distanceSq;
                bestTargetPos = targetPos;
                bestTarget = opponentCarBehaviours[i];
            }
        }

        // Widens the close range to 150 units in Circuit levels; the field keeps that value for
        // later calls.
        if (levelType.Equals("Circuit"))
        {
            opponentCloseDistanceSq = 150.0f * 150.0f;
        }

        // execute move forward and backward tactic
        if (bestDistance < 40.0f * 40.0f)
        {
            // Time accumulates only while an opponent is within 40 units; _closeOpponentTimer
            // reaching 5 seconds switches to the back-and-forth tactic.
            _closeOpponentTimer += Time.deltaTime;
        }

        // stabilize on air
        if (myCarBehaviour.GroundAirRatio >= 1.0d)
        {
            // When GroundAirRatio is at least 1, a tilt beyond ±20 degrees returns the sign of the
            // rotation. Within that band it returns 1 when the car is right of the target and -1
            // otherwise, so in this state the call never reaches the final return 0.
            if (myBody.rotation < -onAirStabilizeAngle)
            {
                return -1.0f;
            }
            else if (myBody.rotation > onAirStabilizeAngle)
            {
                return 1.0f;
            }
            else if (myPosition.x > bestTargetPos.x)
            {
                return 1.0f;
            }
            else if (myPosition.x <= bestTargetPos.x)
            {
                return -1.0f;
            }
        }
        else
        {
            // On the ground with no opponent there is nothing to steer by.
            if (bestTarget == null)
            {
                return 0.0f;
            }

            // flip back to normal orientation if we are head down and opponent is right infront of us
            if (bestDistance < opponentCloseDistanceSq && (bestTargetPos.y > myPosition.y + 10.0f) && !(levelType.Equals("Tower")) && !levelType.Equals("Outside"))
            {
                // Reached when the opponent is within opponentCloseDistanceSq and more than 10
                // units higher, outside Tower and Outside levels. If the rotation limit or the
                // ground check fails, neither branch returns and the call falls through to the
                // final 0.
                if ((myPosition.x > bestTargetPos.x) && myBody.rotation <= flippingAngle && myCarBehaviour.IsOnGround())
                {
                    return -1.0f;
                }
                else if ((myPosition.x <= bestTargetPos.x) && myBody.rotation >= -flippingAngle && myCarBehaviour.IsOnGround())
                {
                    return 1.0f;
                }
            }
            else
            {
                // If we are much smaller than opponent, flip head down to hide from tank
                if (bestTarget.size > myCarBehaviour.size && myBody.rotation <= flippingAngle && myCarBehaviour.IsOnGround()
                    && bestTargetPos.y > myPosition.y && bestDistance < 10000.0f && myPosition.x > bestTargetPos.x
                    && !levelType.Equals("Tower") && !levelType.Equals("Outside"))
                {
                    // Hides from a larger opponent that is above and within 100 units (10000 is
                    // 100 squared). The sign follows which side the opponent is on, and equal x
                    // positions match neither branch.
                    return -1.0f;
                }
                else if (bestTarget.size > myCarBehaviour.size && myBody.rotation >= -flippingAngle && myCarBehaviour.IsOnGround()
                    && bestTargetPos.y > myPosition.y && bestDistance < 10000.0f && myPosition.x < bestTargetPos.x)
                {
                    return 1.0f;
                }

                // execute move forward and backward tactic
                if (_closeOpponentTimer >= 5.0f)
                {
                    // Tactic branch, taken once _closeOpponentTimer reaches 5 s. Its signs are the
                    // reverse of the take-down approach below: a car right of its target returns
                    // -1 here but 1 there.
                    if (myPosition.x > bestTargetPos.x && myBody.rotation <= flippingAngle && myCarBehaviour.IsOnGround())
                    {
                        return -1.0f;
                    }
                    else if (myPosition.x <= bestTargetPos.x && myBody.rotation >= -flippingAngle && myCarBehaviour.IsOnGround())
                    {
                        return 1.0f;
                    }

                    // Once the steering returns above stop firing, _tacticTimer runs for 2 seconds
                    // and then both timers reset, ending the tactic.
                    _tacticTimer += Time.deltaTime;
                    if (_tacticTimer >= 2.0f)
                    {
                        _closeOpponentTimer = 0.0f;
                        _tacticTimer = 0.0f;
                    }
                }

                // take down opponent
                else
                {
                    // After 0.5 s past the flip threshold, steers against takeDownDirection. For
                    // example, direction 1 (set below -50 degrees) returns -1 on every call, and
                    // the call where rotation rises above -2 also zeroes the timer, so the next
                    // call goes back to the approach branch.
                    if (takeDownTimer >= takeDownTime)
                    {
                        if (takeDownDirection >= 0.0f)
                        {
                            if (myBody.rotation > -levelAngle)
                            {
                                takeDownTimer = 0.0f;
                            }
                            return -1.0f;
                        }
                        else
                        {
                            if (myBody.rotation < levelAngle)
                            {
                                takeDownTimer = 0.0f;
                            }
                            return 1.0f;
                        }
                    }
                    else
                    {
                        // Approach branch while the take-down timer is still below 0.5 s.
                        if ((myPosition.x > bestTargetPos.x) && myBody.rotation >= -flippingAngle && myCarBehaviour.IsOnGround())
                        {
                            return 1.0f;
                        }
                        else if ((myPosition.x <= bestTargetPos.x) && myBody.rotation <= flippingAngle && myCarBehaviour.IsOnGround())
                        {
                            return -1.0f;
                        }
                    }

                    // flip car to "ignore" gravity 
                    if (myBody.rotation >= flippingAngle + flippingTolerance)
                    {
                        // Accumulates only on calls where rotation is past ±50 and is cleared only
                        // by the take-down branch, so the 0.5 s can be spread over several
                        // separate tilts.
                        takeDownTimer += Time.deltaTime;

                        // A positive tilt records -1, which later makes the take-down branch
                        // return 1.
                        takeDownDirection = -1.0f;

                        return 1.0f;
                    }
                    else if (myBody.rotation < -flippingAngle - flippingTolerance)
                    {
                        takeDownTimer += Time.deltaTime;

                        takeDownDirection = 1.0f;

                        return -1.0f;
                    }
                }
            }
        }

        // Reached on the ground when no branch above returned, for example with rotation outside
        // ±40 but not yet past ±50.
        return 0.0f;
    }

    /// <summary>
    /// Must be called when the controller is discarded; otherwise the static events keep invoking
    /// CarAdded and CarRemoved on it.
    /// </summary>
    public void Destroy()
    {
        BaseScene.CarAdded -= CarAdded;
        BaseScene.CarRemoved -= CarRemoved;
    }

    /// <summary>
    /// Skips the car's own object and any car of the same player; List.Add does not check for
    /// duplicates, so a car added twice is listed twice.
    /// </summary>
    private void CarAdded(CarBehavior carScript)
    {
        if (carScript.gameObject == myGameObject) return;

        if (carScript.GetPlayer() != myCarBehaviour.GetPlayer())
        {
            opponentCarBehaviours.Add(carScript);
        }
    }

    private void CarRemoved(CarBehavior carScript)
    {
        if (carScript == myGameObject) return;

        // List.Remove drops only the first matching entry.
        if (carScript.GetPlayer() != myCarBehaviour.GetPlayer())
        {
            opponentCarBehaviours.Remove(carScript);
        }
    }
}

/*
 * Steers an AI car in a football level toward the ball or the red goal, returning -1, 0 or 1 from
 * each GetControl call. The constructor locates the scene's ScoreCounter, whose ball and redGoal
 * are read on every call, and subscribes to the same car events as the opponent list. A take-down
 * timer, as in AIController but with an 80-degree flip angle, takes priority over approaching. A
 * call-counting pulse generator slows the approach when the car is above its target.
 */
using UnityEngine;
using System.Collections.Generic; 

public class AIFootballController : ICarController
{
    private GameObject myGameObject;
    private Rigidbody2D myHead;
    private CarBehavior myCarBehaviour;
    private Rigidbody2D myBody;
    private ScoreCounter scoreCounter;
    private List<CarBehavior> opponentCarBehaviours;

    private float startMovingDelay;
    private string levelType = string.Empty;
    /// <summary>
    /// With the 10-degree tolerance, the flip branch starts past ±90 degrees.
    /// </summary>
    private float flippingAngle = 80.0f;
    private float flippingTolerance = 10.0f;
    private float onAirStabilizeAngle = 20.0f;
    private float levelAngle = 2.0f;

    private float opponentCloseDistanceSq = 60.0f * 60.0f;
    private float _closeOpponentTimer;
    private float _tacticTimer;
    private float takeDownDirection;
    private float takeDownTimer;
    private float takeDownTime = 0.5f;

    private int framesPerControl = 2;
    private int controlFrame = 0;
    /// <summary>
    /// pwmPosition counts GetControl calls modulo pwmWidth, cycling 0 to 39.
    /// </summary>
    private int pwmPosition = 0;
    private int pwmOneFrames = 1;
    private int pwmWidth = 40;

    public AIFootballController(GameObject owner, List<CarBehavior> cars, string levelType)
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

        BaseScene.CarAdded += CarAdded;
        BaseScene.CarRemoved += CarRemoved;

        // GetControl depends on this lookup finding a ScoreCounter in the scene.
        scoreCounter = GameObject.FindObjectOfType<ScoreCounter>();
    }

    public float GetControl()
    {
        Vector3 myPosition = myHead.position;

        Vector3 bestTargetPos = Vector3.zero;
        float bestDistance = float.MaxValue;
        CarBehavior bestTarget = null;

        // Advances on every call, whichever branch returns, so the duty cycle is measured in
        // calls.
        pwmPosition += 1;
        if (pwmPosition >= pwmWidth)
        {
            pwmPosition = 0;
        }

        // Reading ScoreCounter.ball on each call picks up the ball object that ScoreCounter swaps
        // in on clients.
        Vector3 ballPosition = scoreCounter.ball.transform.position;
        Vector3 goalPosition = scoreCounter.redGoal.transform.position;

        // The car targets the ball only when more than 30 units right of it: with the ball at x
        // 60, a car at x 100 chases the ball and a car at x 80 heads for the red goal.
        if (myPosition.x > ballPosition.x + 30.0f)
        {
            bestTargetPos = ballPosition;
        }
        else
        {
            bestTargetPos = goalPosition;
        }

        // take down opponent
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
            if ((myPosition.x > bestTargetPos.x) && myBody.rotation >= -flippingAngle && myCarBehaviour.IsOnGround())
            {
                if (myPosition.y > bestTargetPos.y + 5.0f)
                {
                    // 0.04 of a 40-call cycle floors to 1, and with the inclusive test this gives
                    // 1 on positions 0 and 1, which is 2 calls in 40, and 0 otherwise.
                    return PwmControl(0.04f);
                }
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
            // Accumulates only while past ±90 degrees and is cleared only by the take-down branch.
            takeDownTimer += Time.deltaTime;

            takeDownDirection = -1.0f;

            return 1.0f;
        }
        else if (myBody.rotation < -flippingAngle - flippingTolerance)
        {
            takeDownTimer += Time.deltaTime;

            takeDownDirection = 1.0f;

            return -1.0f;
        }


        // Reached when the car is not on the ground or is tilted outside ±80 degrees without
        // passing ±90.
        return 0.0f;
    }

    public void Destroy()
    {
        BaseScene.CarAdded -= CarAdded;
        BaseScene.CarRemoved -= CarRemoved;
    }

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

        if (carScript.GetPlayer() != myCarBehaviour.GetPlayer())
        {
            opponentCarBehaviours.Remove(carScript);
        }
    }

    /// <summary>
    /// Returns 1 for the first floor(pwmWidth × speed) + 1 positions of each cycle, so even speed 0
    /// gives 1 call in 40, and speed 1 or more always returns 1.
    /// </summary>
    private float PwmControl(float speed)
    {
        int onWidth = (int) Mathf.Floor(pwmWidth * speed);
        if (pwmPosition <= onWidth)
        {
            return 1.0f;
        }

        return 0.0f;
    }

}

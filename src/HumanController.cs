/*
 * Reads steering for player 1 or 2 from that player's virtual axis, lets the shoulder buttons
 * force full left or right, and returns the value negated. Any other player number yields zero.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class HumanController:ICarController
{
    readonly private int _player;
    protected GameManager _gman;

    public HumanController(int player)
    {
        _player = player;
    }

    public float GetControl()
    {
        float input = 0f;

        if (_player == 1)
        {
            input = CrossPlatformInputManager.GetAxis(GameUI.P1HorizontalVirtualAxisName);

            // A held button overrides the axis. If both buttons are held, the left one wins and
            // gives -1.
            if (Input.GetButton("L1L2P1"))
            {
                input = -1f;
            }
            else if (Input.GetButton("R1R2P1"))
            {
                input = 1f;
            }
        }
        else if (_player == 2)
        {
            input = CrossPlatformInputManager.GetAxis(GameUI.P2HorizontalVirtualAxisName);

            if (Input.GetButton("L1L2P2"))
            {
                input = -1f;
            }
            else if (Input.GetButton("R1R2P2"))
            {
                input = 1f;
            }
        }

        return -input;
    }

    public void Destroy()
    {
    }
}

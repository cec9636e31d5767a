/// <summary>
/// Returns the Multiplayer object's input field, negated, as this car's control value.
/// </summary>
public class MultiplayerController : ICarController
{
    private Multiplayer _player;

    public MultiplayerController(Multiplayer player)
    {
        _player = player;
    }

    public float GetControl()
    {
        return -_player.input;
    }

    public void Destroy()
    {
    }
}

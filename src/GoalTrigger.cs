using UnityEngine;

/// <summary>
/// A goal: the ball entering it scores for the player who attacks it, explodes and stays hidden
/// until the score counter respawns it.
/// </summary>
public class GoalTrigger : MonoBehaviour
{
    public int player;
    public ScoreCounter scoreCounter;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject != scoreCounter.ball || !scoreCounter.ballSpawned)
        {
            return;
        }
        scoreCounter.ScoreForPlayer(player);
        other.GetComponent<BallExplosion>().Explode();
        other.gameObject.SetActive(false);
    }
}

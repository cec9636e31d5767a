/// <summary>
/// Destroys its own game object when OnExplosionAnimationFinished is called.
/// </summary>
public class MineExplosion : UnityEngine.MonoBehaviour
{
    public void OnExplosionAnimationFinished()
    {
        UnityEngine.Object.Destroy(gameObject);
    }
}

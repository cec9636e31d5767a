public static class Loader
{
    /// <summary>
    /// The name of the GameObject that holds the match's BaseScene.
    /// </summary>
    public const string SCENE_MANAGER_NAME = "SceneManager";
}

using System;

[Serializable]
public class MatchSettings
{
    public Utils.GameMode gameMode;
    public int level;
    public int p1Car;
    public int p2Car;
    public int p1Helmet;
    public int p2Helmet;
    public bool p1AIOn;
    public bool p2AIOn;
    /// <summary>
    /// The match played behind the menus.
    /// </summary>
    public bool demoMode;
}

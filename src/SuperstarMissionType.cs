using UnityEngine;
using System.Collections;

/// <summary>
/// Plain data describing one themed look for a mission: which cars, helmets and levels it may draw
/// from, how big the cars are and how collectables are laid out.
/// </summary>
public class SuperstarMissionTheme {
    public string name;
    public ArrayList carPool; // the names of the car models. For now, we'll use the x_basecar format
    public ArrayList helmetPool; // the names of the helmet models
    public ArrayList levelPool;
    public bool forcedLevelPool; // if set to false, then when S/S chooses a new map, it can end up at a different pool. (So not useful as only some maps pass some levels among them). Keep in mind that the CURRENT setup is that when we're on Level R, we can still be in pool A if it's one of the maps in that pool. Set forcedLevelPool to true if R is only in Pool B and we want it to count as in that pool
    /// <summary>
    /// Declared in ascending size, so the ordinal order of these values matches size order.
    /// </summary>
    public enum CarSize {
        TINY,
        SMALL,
        NORMAL,
        BIG,
        HUGE,
        GIANT
    };
    public CarSize carSize;
    public string collectableLayout; // either "default", "player" or "random"
    public int maxAmountOfCollectables; // for the "default" or "map" layout, as there mihth be more collectables in the map than super stars wants. Check that the props wanted exist though
    public bool epic;
}

/// <summary>
/// Plain data describing one kind of themed mission: the themes each player may get, the game mode,
/// and the goal counts (enemies, seconds, survival time, items).
/// </summary>
public class SuperstarMissionType {
    public string name;
    
    public ArrayList p1Themes; //possible themes to select for player 1
    public ArrayList p2Themes; // possible themes to select for player 2. If there are common themes, this can be null
    public ArrayList commonThemes; // themes that can be selected by both the first and second player. Will be added to the p1Themes and p2Themes lists if needed
    public Utils.GameMode gameMode; // 0: race, 1: time trial
	public SuperstarDataObjects.MissionTypes missionType; 
	public string missionDescription; // a short text show to the player on the event when selecting the mission type
	public int	enemies; // how many enemies are needed to kill for the mission. Assume that only one player has to do this. The other player will be given a number that they can skip
	public int seconds; // time to race in the mission at most
	public int timeToSurvive; // how many seconds the player has to survive. If timer reached, the mission is won. If player gets killed, then the mission is lost
	public int itemsToCollect; // how many items to collect
    /// <summary>
    /// Declared on both the mission type and each theme, so each can carry its own flag
    /// independently.
    /// </summary>
    public bool epic;

    public bool useInvisibleHelmetForP2;
    public string collectableLayout; // either "default", "player" or "random"
    public string collectableObject; // randomped prop, or prop type
}

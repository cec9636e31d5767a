/// <summary>
/// A shower of lanterns.
/// </summary>
public class SuddenDeathLanterns : SuddenDeathShower
{
	/// <summary>
	/// SuddenDeathShower loads this one path in Awake, so every drop is a lantern.
	/// </summary>
	protected override string[] PrefabPaths
	{
		get { return new[] { "Sudden Death Prefabs/LanternAsteroid" }; }
	}

	/// <summary>
	/// In multiplayer, each drop's network asset id is "Asteroid" plus this type's name.
	/// </summary>
	public override Utils.SuddenDeathType GetSuddenDeathType()
	{
		return Utils.SuddenDeathType.Lanterns;
	}
}

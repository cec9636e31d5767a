/// <summary>
/// A shower of asteroids.
/// </summary>
public class SuddenDeathAsteroids : SuddenDeathShower
{
	protected override string[] PrefabPaths
	{
		get { return new[] { "Sudden Death Prefabs/Asteroid" }; }
	}

	public override Utils.SuddenDeathType GetSuddenDeathType()
	{
		return Utils.SuddenDeathType.Asteroids;
	}
}

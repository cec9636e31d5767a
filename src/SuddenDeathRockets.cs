/// <summary>
/// A shower of rockets.
/// </summary>
public class SuddenDeathRockets : SuddenDeathShower
{
	protected override string[] PrefabPaths
	{
		get { return new[] { "Sudden Death Prefabs/RocketAsteroid" }; }
	}

	public override Utils.SuddenDeathType GetSuddenDeathType()
	{
		return Utils.SuddenDeathType.Rockets;
	}
}

/// <summary>
/// A shower of penguins.
/// </summary>
public class SuddenDeathPenguins : SuddenDeathShower
{
	protected override string[] PrefabPaths
	{
		get { return new[] { "Level Items/Penguin" }; }
	}

	public override Utils.SuddenDeathType GetSuddenDeathType()
	{
		return Utils.SuddenDeathType.Penguins;
	}
}

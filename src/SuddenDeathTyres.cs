/// <summary>
/// A shower of loose tyres.
/// </summary>
public class SuddenDeathTyres : SuddenDeathShower
{
	protected override string[] PrefabPaths
	{
		get { return new[] { "Level Items/LooseTyreSmall", "Level Items/LooseTyreBig" }; }
	}

	public override Utils.SuddenDeathType GetSuddenDeathType()
	{
		return Utils.SuddenDeathType.Tyres;
	}
}

/// <summary>
/// A shower of level items of random kinds.
/// </summary>
public class SuddenDeathRandomItems : SuddenDeathShower
{
	protected override string[] PrefabPaths
	{
		get { return new[] { "Level Items/Mine", "Level Items/Penguin", "Level Items/LooseTyreSmall", "Level Items/Cone", "Level Items/WoodenBoxSmall" }; }
	}

	public override Utils.SuddenDeathType GetSuddenDeathType()
	{
		return Utils.SuddenDeathType.RandomItems;
	}
}

namespace Utils
{
	public enum LevelTheme
	{
		// 0 is an arena without a special theme; the spawners give it their default props.
		Winter = 1,
		Dinosaurs,
		Robots
	}
}

namespace Utils
{
	public enum LevelMirroringType
	{
		// 0 leaves a mirrored level unrotated.
		Rotate = 1
	}
}

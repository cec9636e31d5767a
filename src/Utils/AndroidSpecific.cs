namespace Utils
{
	public static class AndroidSpecific
	{
		/// <summary>
		/// Only an Android device has packages to ask about; anywhere else nothing is installed.
		/// </summary>
		public static bool IsAndroidPackageInstalled(string packageName)
		{
			return false;
		}
	}
}

using UnityEngine;

/// <summary>
/// The year in which a device like this one would have been high-end, judged from its memory.
/// </summary>
public static class AndroidYearClass
{
	public static int GetAndroidYearClass()
	{
		int memoryMb = SystemInfo.systemMemorySize;
		if (memoryMb <= 768)
		{
			return 2010;
		}
		if (memoryMb <= 1024)
		{
			return 2012;
		}
		if (memoryMb <= 1536)
		{
			return 2013;
		}
		if (memoryMb <= 2048)
		{
			return 2014;
		}
		if (memoryMb <= 3072)
		{
			return 2015;
		}
		return 2016;
	}
}

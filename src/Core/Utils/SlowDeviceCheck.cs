/*
 * Whether the device is too slow for extras that cost frames, such as banner ads: fewer than two
 * processors or under a gigabyte of memory.
 */
using UnityEngine;

namespace Core.Utils
{
	public static class SlowDeviceCheck
	{
		private const int MIN_PROCESSORS = 2;
		private const int MIN_MEMORY_MB = 1024;

		public static bool IsSlowDevice()
		{
			return SystemInfo.processorCount < MIN_PROCESSORS || SystemInfo.systemMemorySize < MIN_MEMORY_MB;
		}
	}
}

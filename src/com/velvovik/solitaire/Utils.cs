using System;
using System.Security.Cryptography;
using UnityEngine;

namespace com.velvovik.solitaire
{
	public static class Utils
	{
		// The layout treats phones as portrait and tablets as landscape, so a screen taller than
		// wide is a phone.
		public static bool isPhone
		{
			get { return Screen.height > Screen.width; }
		}

		// Seconds as m:ss, or h:mm:ss from an hour on.
		public static string convertFloatToTime(float time)
		{
			int seconds = (int)time;
			int hours = seconds / 3600;
			int minutes = seconds / 60 % 60;
			if (hours > 0)
			{
				return string.Format("{0}:{1:00}:{2:00}", hours, minutes, seconds % 60);
			}
			return string.Format("{0}:{1:00}", minutes, seconds % 60);
		}

		// Lower-case hex, as the md5 strings in config are written.
		public static string GenerateMD5(byte[] data)
		{
			return Convert.ToHexStringLower(MD5.HashData(data));
		}
	}
}

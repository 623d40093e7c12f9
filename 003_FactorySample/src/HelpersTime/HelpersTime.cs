/*
 * Converts a float count of seconds into a TimeSpan by floor division and remainder for days,
 * hours, minutes and seconds.
 */
using UnityEngine;

namespace HelpersTime
{
	public static class HelpersTime
	{
		public static System.TimeSpan ConvertTimeToTimeSpan(float time)
		{
			float alpha = time;
			
			int days = (int)Mathf.Floor(alpha / ((float)60 * 60 * 24));
			alpha %= ((float)60 * 60 * 24);

			int hours = (int)Mathf.Floor(alpha / ((float)60 * 60));
			alpha %= ((float)60 * 60);

			int minutes = (int)Mathf.Floor(alpha / (float)60);
			alpha %= (float)60;
			
			int seconds = (int)Mathf.Floor(alpha );
			
			// The fraction is truncated to milliseconds, so 90061.5 gives 1 day, 1 h, 1 min, 1 s
			// and 500 ms.
			int milliSeconds = (int)((alpha - Mathf.Floor(alpha)) * 1000);

			return new System.TimeSpan(days, hours, minutes, seconds, milliSeconds);
		}
	}
}

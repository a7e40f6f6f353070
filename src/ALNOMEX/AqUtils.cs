namespace ALNOMEX
{
    using System.Linq;
    using UnityEngine;
    using System;



    /// <summary>The Aq Utils class.</summary>
    public static class AqUtils
    {
        /// <summary>Time of 0 in UTC</summary>
        public static readonly DateTime UnixZeroTimeUtc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        

        /// <summary>
        /// Wraps the full ToString text, including the stack trace, between fixed marker lines; a
        /// null exception throws here.
        /// </summary>
        public static string FormatInnerException(Exception e)
        {
            return string.Format("-----------Inner exception-----------\n{0}\n-------End of inner exception--------", e.ToString());
        }


        /// <summary>Normalizes a rect so all min and max values are proper. Returns the normalized rect.</summary>
        /// <param name="rect">The Rect.</param>
        /// <returns>A normalized Rect.</returns>
        public static Rect NormalizedRect(Rect rect)
        {
            // Taking min and max per axis undoes a negative width or height, e.g. x 10, width -4
            // becomes x 6, width 4.
            var left = Mathf.Min(rect.xMin, rect.xMax);
            var right = Mathf.Max(rect.xMin, rect.xMax);
            var top = Mathf.Min(rect.yMin, rect.yMax);
            var bottom = Mathf.Max(rect.yMin, rect.yMax);
            return new Rect(left, top, right - left, bottom - top);
        }

        /// <summary>The unix time now.</summary>
        /// <returns>The unix time now in UTC.</returns>
        public static int UnixTimeNowUtc()
        {
            return ToUnixTimeUtc(DateTime.UtcNow);
        }

        /// <summary>Converts a DateTime to unix time in UTC.</summary>
        /// <param name="dateTime">The date time.</param>
        /// <returns>The unix time from the date time in UTC.</returns>
        public static int ToUnixTimeUtc(DateTime dateTime)
        {
            long unixTime;

            // A DateTime of Unspecified kind is treated as local time and shifted.
            var dtUtc = dateTime.ToUniversalTime();
            unixTime = dtUtc.Ticks - UnixZeroTimeUtc.Ticks;
            // Ticks are 100 ns, so this gives whole seconds truncated toward zero, e.g.
            // 600,000,000 ticks becomes 60.
            unixTime /= 10000000L;

            return (int)unixTime;
        }


		public static float EaseOut(float A, float B, float Alpha, float Exp)
		{
			// The root front-loads progress: Exp 2, Alpha 0.25 gives t 0.5. Lerp clamps t to 0..1.
			return Mathf.Lerp(A, B, Mathf.Pow(Alpha, 1.0f / Exp));
		}


		public static float EaseIn(float A, float B, float Alpha, float Exp)
		{
			// Exp 2, Alpha 0.5 gives t 0.25.
			return Mathf.Lerp(A, B, Mathf.Pow(Alpha, Exp));
		}


		public static float EaseInOut(float A, float B, float Alpha, float Exp)
		{
			float r;

			// Both halves give t 0.5 at Alpha 0.5, so the curve is continuous. Exp 2, Alpha 0.25
			// gives t 0.125.
			if (Alpha < 0.5f)
			{
				r = 0.5f * Mathf.Pow(2.0f * Alpha, Exp);
			}
			else
			{
				r = 1.0f - 0.5f * Mathf.Pow(2.0f * (1.0f-Alpha), Exp);
			}

			return Mathf.Lerp(A, B, r);
		}
	}
}

/*
 * String helpers. Check throws on null or empty input, Log returns its input or a placeholder, and
 * ToInt and ToULong parse with fallbacks of -1 and 0.
 */
using System;

namespace brareTro.Infrastructure
{
	public static class StringEx
	{
		public static string Check(this string value)
		{
			if (string.IsNullOrEmpty(value))
				throw new ArgumentNullException("The value cannot be null or empty.");

			return value;
		}

		public static string Log(this string value)
		{
			if (string.IsNullOrEmpty(value))
				return "Nothing passed";

			string.Format("{0} : {1}", DateTime.Now, value);
			return value;
		}

		public static int ToInt(this string s)
		{
			int result;
			if (int.TryParse(s, out result))
				return result;
			// Null, empty or non-numeric input gives -1, the same result as parsing "-1".
			return -1;
		}

		public static ulong ToULong(this string s)
		{
			ulong result;
			if (ulong.TryParse(s, out result))
				return result;
			// Negative or non-numeric input gives 0.
			return 0;
		}
	}
}

/*
 * Splits language keys at their first hyphen and rates two keys as a full match, a match on the
 * language part only, or no match.
 */
using System;

namespace Library
{
	public class LangKeyUtil
	{
		public static void Parse(string key, ref string language, ref string culture)
		{
			int x = key.IndexOf("-");
			if (x == -1) {
				language = key;
				culture = string.Empty;
			} else {
				// Only the first hyphen splits the key, so "zh-hant-tw" gives "zh" and "hant-tw".
				language = key.Substring(0, x);
				culture = key.Substring(x + 1);
			}
		}

		public static string Language(string key)
		{
			string language = string.Empty;
			string culture = string.Empty;
			LangKeyUtil.Parse(key, ref language, ref culture);
			return language;
		}

		/// <summary>
		/// Examples: "en-us" and "EN-US" give Complete, "en-us" and "en-gb" share "en" and give
		/// Partial, and "fr" and "en-us" give None.
		/// </summary>
		public static LangKeyMatch Compare(string key_1, string key_2)
		{
			LangKeyMatch match = LangKeyMatch.None;
			if (string.Compare(key_1, key_2, true) == 0) {
				match = LangKeyMatch.Complete;
			} else if (string.Compare(LangKeyUtil.Language(key_1), LangKeyUtil.Language(key_2), true) == 0) {
				match = LangKeyMatch.Partial;
			}
			return match;
		}
	}
}

/*
 * Holds a string table per language; each table has only the key STEAM_ID, which gives the
 * language's name in the lowercase form that Steam's GetCurrentGameLanguage reports.
 */
using System.Collections.Generic;

public static class Locale {
	public enum Locales {
		English,
		German,
		French,
		Russian
	}

	public static Dictionary<Locales, Dictionary<string, string>> translation = new Dictionary<Locales, Dictionary<string, string>> {
		{ Locales.English, new Dictionary<string, string> { { "STEAM_ID", "english" } } },
		{ Locales.German, new Dictionary<string, string> { { "STEAM_ID", "german" } } },
		{ Locales.French, new Dictionary<string, string> { { "STEAM_ID", "french" } } },
		{ Locales.Russian, new Dictionary<string, string> { { "STEAM_ID", "russian" } } }
	};
}

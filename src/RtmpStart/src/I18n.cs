/*
 * Holds the interface language for the process, loaded on first use from a per-user file or else
 * the UI culture, and picks between Russian and English strings.
 */
using System;
using System.Globalization;
using System.IO;

internal static class I18n
{
    static string lang = Load();

    /// <summary>
    /// Any stored value other than exactly "ru" gives English.
    /// </summary>
    public static bool IsRu { get { return lang == "ru"; } }

    public static string T(string ru, string en)
    {
        return IsRu ? ru : en;
    }

    public static void Save(string value)
    {
        lang = value;
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath()));
        File.WriteAllText(FilePath(), value);
    }

    static string FilePath()
    {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RtmpStart", "lang");
    }

    static string Load()
    {
        if (File.Exists(FilePath())) return File.ReadAllText(FilePath()).Trim();
        return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ru" ? "ru" : "en";
    }
}

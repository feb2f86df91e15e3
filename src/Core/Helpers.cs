/*
 * Static helpers shared by the game's UI and managers. They instantiate a prefab and take one of
 * its components, load sprites, sounds and fonts from Resources by name, gate content by player
 * level, derive a guild level from points, and convert Unix timestamps. The font and guild helpers
 * go through TMonoSingleton<LogicDataManager>.Instance, so their first use creates and initializes
 * that manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DCCore.Logic;

namespace DCCore.Logic
{
    public static class InstantiationHelper
    {
        public static T Instantiate<T>(GameObject prefab, Transform parent, bool worldPositionStays = false) where T : class
        {
            // GetComponent<T> returns null when the new object lacks T, but the instance stays in
            // the scene.
            return UnityEngine.Object.Instantiate(prefab, parent, worldPositionStays).GetComponent<T>();
        }
    }

    public static class ExtensionMethods
    {
        public static void EnableSprite(this Image image, Sprite sprite, bool enable = true, float width = 1f, float height = 1f)
        {
            image.sprite = sprite;
            // A null sprite hides the image even when enable is true.
            image.enabled = enable && sprite != null;
        }
    }

    public static class CommonDCUILogic
    {
        public const int DayOfWeekDungeonOpenLevel = 5;
        public const int FieldRaidOpenLevel = 10;
        public const int WeekDungeonOpenLevel = 15;

        /// <summary>
        /// Loads "Sprites/Items/&lt;resource&gt;" as a Sprite, or null when it is missing.
        /// </summary>
        public static Sprite GetItemResourcePath(string resource)
        {
            return Resources.Load<Sprite>(string.Format("Sprites/Items/{0}", resource));
        }

        /// <summary>
        /// The threshold level itself opens the content, so level 5 opens the day-of-week dungeon.
        /// </summary>
        public static bool CheckEnableDayOfWeekDungeon(int level) { return level >= DayOfWeekDungeonOpenLevel; }

        public static bool CheckEnableFieldRaid(int level) { return level >= FieldRaidOpenLevel; }

        public static bool CheckEnableWeekDungeon(int level) { return level >= WeekDungeonOpenLevel; }

        /// <summary>The highest guild level whose point requirement the guild's points reach.</summary>
        public static int CalculateGuildLevel(long point)
        {
            // Starting at 1 means points below every row still give level 1. Example: rows {1: 0,
            // 2: 100, 3: 300} and 250 points give level 2, since only key 2 is both reached and
            // higher.
            int level = 1;
            foreach (var pair in TMonoSingleton<LogicDataManager>.Instance.GuildDataStorage.GuildLevelDataDict)
            {
                if (point >= pair.Value.point && pair.Key > level)
                    level = pair.Key;
            }
            return level;
        }
    }

    public static class DCAudioClipBox
    {
        public static AudioClip GetAudioClip(LobbyAudioClipType type)
        {
            // The enum member's name is the file name, as in Sounds/bt_smallButton.
            return Resources.Load<AudioClip>(string.Format("Sounds/{0}", type));
        }
    }

    public static class FontChanger
    {
        public static Font CurrentFont { get; private set; }

        public static void ChangeFontFile(SupportLanguage language)
        {
            // For example, kJapanese loads Fonts/font_ja.
            CurrentFont = Resources.Load<Font>(string.Format("Fonts/{0}", language.GetSupportLanguageVariant()));
        }
    }

    public static class SupportLanguageExtensions
    {
        public const string FontVariantPrefix = "font_";

        public static string GetSupportLanguageVariant(this SupportLanguage language)
        {
            return FontVariantPrefix + TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetLanguageCode(language);
        }
    }
}

namespace DCCore.Data
{
    public static class TimeUtility
    {
        public static DateTime GetTimeFromTimestamp(long timestamp)
        {
            // The timestamp is read as seconds since the Unix epoch and returned as a UTC
            // DateTime.
            return DateTimeOffset.FromUnixTimeSeconds(timestamp).UtcDateTime;
        }
    }
}

public static class CommonLogic
{
    public static void ApplicationQuit()
    {
        Application.Quit();
    }
}

/*
 * Holds the current level's parameters in static fields, filled by LoadLevelData from the "Levels"
 * XML text asset, and the set of unlocked pattern names built by LoadAvailiblePatterns.
 * LoadLevelData scans every level element, copies the attributes of the one whose number matches,
 * and then loads the patterns. The pattern set is built once and reused until
 * ClearUnlockedPatterns resets its guard. Other code reads these statics directly; for example,
 * the victory screen reads piastresAmount to size its currency drop.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Levels library.
/// </summary>
public class LevelsLibrary {

    public static int patternsInLvl = 0;
    public static int zoneIdx;
	public static int weatherEffectsIdx;

    public static int bossIdx;
    public static float bossHp;
    public static float bossWeaponDmg;
    public static float bossRocketDmg;
    public static float bossPiastre;

    public static int enemyHP;
    public static int enemyDmg;

    public static HashSet<string> unlockedPatterns;

    /// <summary>
    /// Total piastres of the level. The victory screen divides it by the enemy count to get the
    /// amount paid per pickup.
    /// </summary>
    public static float piastresAmount = 0f;

    /// <summary>
    /// Once true, LoadAvailiblePatterns returns at once. Only ClearUnlockedPatterns sets it back to
    /// false.
    /// </summary>
    static bool availablePatternsLoaded = false;

    public LevelsLibrary () {}

    /// <summary>
    /// Loads lvl data from xml.
    /// </summary>
    public static void LoadLevelData (int lvlNumber) {
        XmlDocument xml = new XmlDocument();
        // With no resolver, external entities and DTDs in the XML are not fetched.
        xml.XmlResolver = null;
        xml.LoadXml(Resources.Load<TextAsset>("Levels").text);

        XmlNodeList levels = xml.GetElementsByTagName("level");

        // The loop has no break. If several levels share a number, the last one wins. If none
        // matches, every field keeps its previous value.
        foreach (XmlNode level in levels) {
            // A missing attribute makes GetNamedItem return null, so reading Value throws. Every
            // attribute read here must exist.
            if (int.Parse (level.Attributes.GetNamedItem ("number").Value) == lvlNumber) {
                // Boss is default
                bossIdx = 0;

                // bossIdx is reset to 0 for each matching level, but the other boss fields keep
                // earlier values unless a boss child overwrites them.
                zoneIdx = int.Parse(level.Attributes.GetNamedItem("zone_idx").Value);
                patternsInLvl = int.Parse(level.Attributes.GetNamedItem("patterns_in_lvl").Value);

                weatherEffectsIdx = int.Parse(level.Attributes.GetNamedItem("weather_effects_idx").Value);

                enemyHP = int.Parse(level.Attributes.GetNamedItem("enemyHp").Value);
                enemyDmg = int.Parse(level.Attributes.GetNamedItem("enemyDmg").Value);
                piastresAmount = float.Parse(level.Attributes.GetNamedItem("piastresAmount").Value);

                foreach (XmlNode lvl_child in level.ChildNodes) {
                    if (lvl_child.Name.Equals ("boss")) {
                        bossIdx = int.Parse (lvl_child.Attributes.GetNamedItem ("boss_idx").Value);
                        bossHp = float.Parse (lvl_child.Attributes.GetNamedItem ("boss_hp").Value);
                        bossWeaponDmg = float.Parse (lvl_child.Attributes.GetNamedItem ("boss_weapon_dmg").Value);
                        bossRocketDmg = float.Parse (lvl_child.Attributes.GetNamedItem ("boss_rocket_dmg").Value);
                        bossPiastre = float.Parse (lvl_child.Attributes.GetNamedItem ("piastrePrice").Value);
                    }
                }
            }
        }
        // Runs even when no level matched. Because of the guard, it rebuilds the pattern set only
        // after a clear.
        LoadAvailiblePatterns();
    }

    public static void LoadAvailiblePatterns()
    {
        if (availablePatternsLoaded)
            return;

        unlockedPatterns = new HashSet<string>();
        if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("unlocked_patterns"))
        {
            // Patterns are stored as one comma-separated string; the HashSet drops duplicate
            // names.
            string[] availPatterns = SecPlayerPrefs.SecurePlayerPrefs.GetString("unlocked_patterns").Split(',');
            for(int i = 0; i < availPatterns.Length; i++)
            {
                unlockedPatterns.Add(availPatterns[i]);
            }
        } 
        
        // With fewer than 4 unlocked names, a base set is merged in: 18 names once the quick-fight
        // drop guarantee has been used, otherwise only two boat patterns.
        if(unlockedPatterns.Count < 4)
        {
            if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("drop_guarantee_used"))
            {
                unlockedPatterns.Add("pattern_base_boat_0");
                unlockedPatterns.Add("pattern_base_boat_1");
                unlockedPatterns.Add("pattern_base_boat_2");
                unlockedPatterns.Add("pattern_base_boat_3");
                unlockedPatterns.Add("pattern_base_boat_1D");
                unlockedPatterns.Add("pattern_base_boat_3D");
                unlockedPatterns.Add("pattern_base_air_1");
                unlockedPatterns.Add("pattern_base_air_2");
                unlockedPatterns.Add("pattern_base_air_3");
                unlockedPatterns.Add("pattern_base_air_1D");
                unlockedPatterns.Add("pattern_base_air_2D");
                unlockedPatterns.Add("pattern_base_air_3D");
                unlockedPatterns.Add("pattern_base_sub_1");
                unlockedPatterns.Add("pattern_base_sub_2");
                unlockedPatterns.Add("pattern_base_sub_3");
                unlockedPatterns.Add("pattern_base_sub_1D");
                unlockedPatterns.Add("pattern_base_sub_2D");
                unlockedPatterns.Add("pattern_base_sub_3D");
            }else
            {
                unlockedPatterns.Add("pattern_base_boat_0");
                unlockedPatterns.Add("pattern_base_boat_1");
            }
            
        }

        availablePatternsLoaded = true;
    }

    public static void ClearUnlockedPatterns()
    {
        // The null check allows clearing before any load has created the set; resetting the guard
        // makes the next load rebuild it from prefs.
        if(unlockedPatterns != null)
        {
            unlockedPatterns.Clear();
        }
        availablePatternsLoaded = false;
    }
}

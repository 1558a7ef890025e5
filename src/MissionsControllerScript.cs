/*
 * Keeps up to four daily missions in static state that every caller shares. The full catalogue is
 * parsed from the Missions XML resource, and the active set is a dictionary keyed by catalogue
 * index and saved in numbered secure prefs slots 1 to 4. Loading restores the saved slots, then
 * rerolls the whole set once 24 hours have passed since the stored update time. Gameplay code
 * raises progress through IncrementMissionProgressIfActive, and SaveActiveMissions writes the set
 * back and turns a completion seen since the last save into flags the missions dialog reads.
 */
using System;
using System.Collections.Generic;
using SecPlayerPrefs;
using UnityEngine;
using System.Xml;
using System.Globalization;

public class MissionsControllerScript : MonoBehaviour {
    public class MissionData {
        public string name;
        public int target;
        public int progress;
        public int reward;
        public bool isPremiumCurrency;
        public int icoIdx;
        public int allowedFromLvl;

        public MissionData()
        {
            name = string.Empty;
            target = 0;
            progress = 0;
            reward = 0;
            isPremiumCurrency = false;
            icoIdx = 0;
            allowedFromLvl = 0;
        }

        public bool IsMissionComplete()
        {
            return progress >= target;
        }
    }

    /// <summary>
    /// Keys are indices into allMissions, and the values are the same objects held in that list, so
    /// changing one changes the other.
    /// </summary>
    static Dictionary<int, MissionData> activeMissions;
    static List<MissionData> allMissions;
    /// <summary>
    /// Set when a mission crosses its target, and cleared by SaveActiveMissions once it has raised
    /// the flags.
    /// </summary>
    static bool missionCompleteDuringLevel;

    void Awake() {
        LoadActiveMissions();
        missionCompleteDuringLevel = false;
    }

    public static void LoadActiveMissions()
    {
        LoadAllMissionsFromXml();

        activeMissions = new Dictionary<int, MissionData>();
        // Slot values override the XML target and progress, since AddNewMissions may have scaled
        // the target when the mission was chosen.
        for (int i = 1; i < 5; i++)
        {
            if (SecurePlayerPrefs.HasKey("active_mission" + i))
            {
                MissionData mission = allMissions[SecurePlayerPrefs.GetInt("active_mission" + i)];
                mission.progress = SecurePlayerPrefs.GetInt("active_mission_progress" + i);
                mission.target = SecurePlayerPrefs.GetInt("active_mission_target" + i);
                activeMissions.Add(SecurePlayerPrefs.GetInt("active_mission" + i), mission);
            }
        }
                
        DateTime now = DateTime.Now;
        string format = "yyyy-MM-dd HH:mm";
        if (SecurePlayerPrefs.HasKey("last_missions_upd_time"))
        {            
            DateTime lastUpd = DateTime.ParseExact(SecurePlayerPrefs.GetString("last_missions_upd_time"), format, CultureInfo.InvariantCulture);
            // Truncates to whole hours, so 23 hours 59 minutes gives 23 and keeps the current
            // missions.
            int hours = (int)(now - lastUpd).TotalHours;
            if (hours >= 24)
            {
                UpdateMissions();
            }
        }
        else
        {
            UpdateMissions();
        }
    }

    public static void UpdateMissions()
    {        
        DateTime now = DateTime.Now;
        string format = "yyyy-MM-dd HH:mm";
        
        for (int i = 1; i < 5; i++)
        {
            SecurePlayerPrefs.DeleteKey("active_mission" + i);
            SecurePlayerPrefs.DeleteKey("active_mission_progress" + i);
            SecurePlayerPrefs.DeleteKey("active_mission_target" + i);
        }
        activeMissions.Clear();
        // Reparses the catalogue so that targets scaled for the previous set do not carry into the
        // new draw.
        LoadAllMissionsFromXml();

        AddNewMissions();

        SecurePlayerPrefs.SetString("last_missions_upd_time", now.ToString(format, CultureInfo.InvariantCulture));
        SaveActiveMissions();
    }

    static void LoadAllMissionsFromXml()
    {         
        allMissions = new List<MissionData>();
        
        XmlDocument doc = new XmlDocument();
        TextAsset missionsTextAsset = (TextAsset)Resources.Load("Missions");
        string missionsText = missionsTextAsset.text;
        doc.LoadXml(missionsText);
        XmlNodeList missionsXml = doc.GetElementsByTagName("mission");
        foreach (XmlNode missionXml in missionsXml) {
            MissionData missionData = new MissionData();
            missionData.name = missionXml.Attributes.GetNamedItem("name").Value;
            missionData.allowedFromLvl = int.Parse(missionXml.Attributes.GetNamedItem("allowedFromLvl").Value);
            missionData.icoIdx = int.Parse(missionXml.Attributes.GetNamedItem("icoIdx").Value);
            missionData.isPremiumCurrency = missionXml.Attributes.GetNamedItem("isPremiumCurrency").Value.Equals("t");            
            missionData.reward = int.Parse(missionXml.Attributes.GetNamedItem("reward").Value);
            missionData.target = int.Parse(missionXml.Attributes.GetNamedItem("target").Value);
            allMissions.Add(missionData);
        }    
    }

    public static void SaveActiveMissions()
    {        
        int i = 1;
        for (int j = 1; j < 5; j++)
        {
            // Only the index keys are removed; the progress and target keys of freed slots stay,
            // but LoadActiveMissions reads a slot only when its index key exists. The remaining
            // missions are packed into slots 1 upward in dictionary order.
            SecurePlayerPrefs.DeleteKey("active_mission" + j);
        }
        foreach (int key in activeMissions.Keys)
        {            
            SecurePlayerPrefs.SetInt("active_mission" + i, key);            
            SecurePlayerPrefs.SetInt("active_mission_progress" + i, activeMissions[key].progress);
            SecurePlayerPrefs.SetInt("active_mission_target" + i, activeMissions[key].target);
            i++;
        }
        if (missionCompleteDuringLevel)
        {            
            if (!SecurePlayerPrefs.HasKey("mission_claim_learned"))
            {
                SecurePlayerPrefs.SetBool("show_mission_collect_reward_tutor", true);
            }
            SecurePlayerPrefs.SetBool("missions_updated", true);
            missionCompleteDuringLevel = false;
        }
    }

    static void AddNewMissions()
    {        
        int currentLvl = 1;
        if (SecurePlayerPrefs.HasKey("current_avatar_lvl"))
        {
            currentLvl = SecurePlayerPrefs.GetInt("current_avatar_lvl");
        }
        while (activeMissions.Count < 4)
        {
            while (true)
            {
                // Draws random catalogue indices until one is allowed at the current level and not
                // already active.
                int missionNum = UnityEngine.Random.Range(0, allMissions.Count);
                MissionData missionData = allMissions[missionNum];
                // Targets grow by a tenth per level, except for the mission keyed by
                // ConditionType.FightShare: a target of 10 at level 5 becomes floor(10 × 1.5) =
                // 15.
                if (missionData.allowedFromLvl <= currentLvl && !activeMissions.ContainsKey(missionNum))
                {
                    //jab only once
                    if (missionNum != ConditionType.FightShare)
                        missionData.target = (int)Mathf.Floor(missionData.target * (1 + currentLvl / 10.0f));
                    missionData.progress = 0;
                    activeMissions.Add(missionNum, missionData);

                    break;
                }
            }
        }
        SecurePlayerPrefs.SetBool("missions_updated", true);
    }

    public static void ClaimMissionByKey(int key)
    {
        // Removes the mission without paying out; the dialog credits the reward and then calls
        // SaveActiveMissions to save the removal.
        activeMissions.Remove(key);        
    }

    public static Dictionary<int, MissionData> GetActiveMissions()
    {        
        return activeMissions;
    }

    public static void IncrementMissionProgressIfActive(int idx, int val = 1)
    {
        // Ignores indices that are not active and missions that are already complete, so progress
        // stops rising after the first crossing; with target 5 and progress 4, an increment of 3
        // gives 7 and sets missionCompleteDuringLevel.
        if (activeMissions.ContainsKey(idx) && !activeMissions[idx].IsMissionComplete())
        {
            activeMissions[idx].progress += val;
            if (activeMissions[idx].IsMissionComplete())
            {
                missionCompleteDuringLevel = true;
            }
        }
    }
}

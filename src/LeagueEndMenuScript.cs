/*
 * Shows the end-of-league screen: the league number, stars, finishing place, and either a lootbox
 * or the loss visuals. SetLeagueResults stores the results in static fields and in secure prefs.
 * When Show finds no results set this session, it restores them from prefs. On a first-time win,
 * Show builds a lootbox, adds it to the inventory, marks its index as new and saves. The stored
 * keys are then deleted, so restoring works only once, while the static fields keep the values for
 * later shows.
 */
using System;
using SPStudios.Tools;
using TMPro;
using UnityEngine;

public class LeagueEndMenuScript : BaseUIMenu
{
    [SerializeField]
    private TextMeshProUGUI titleText;

    [SerializeField]
    private TextMeshProUGUI starsCount;

    [SerializeField]
    private TextMeshProUGUI position;

    [SerializeField]
    private TextMeshProUGUI okBtnText;

    [SerializeField]
    private GameObject lootbox;

    [SerializeField]
    private GameObject looseStuff;

    /// <summary>
    /// -1 means no results have been set this session, which makes Show try to restore them from
    /// prefs.
    /// </summary>
    private static int leagueNumber = -1;

    private static int leagueStarsCount;

    private static int leagueFinishPlace;

    private static bool leagueResult;

    public override void Show(bool goingBack = false)
    {
        // An early return for an already visible screen also keeps a second box from being added.
        if (visible)
            return;
        HarborUIScript.goingToMap = true;
        base.Show(goingBack);
        if (leagueNumber < 0 )
        {
            RestorePrevLeagueResults();
        }
        titleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("league") + " " + leagueNumber + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("ends");
        starsCount.text = leagueStarsCount + string.Empty;
        position.text = SmartLocalization.LanguageManager.Instance.GetTextValue("position") + " " + leagueFinishPlace;
        okBtnText.text = (leagueResult ? SmartLocalization.LanguageManager.Instance.GetTextValue("DailyMissions_Grab") : SmartLocalization.LanguageManager.Instance.GetTextValue("button_ok"));
        lootbox.SetActive(leagueResult);
        looseStuff.SetActive(!leagueResult);

        // A win adds a box only while fewer than 4 are held, and only when the screen is first
        // shown, not when back returns to it. Otherwise the screen still shows the box but nothing
        // is added.
        if (leagueResult && !goingBack && InventoryScript.lootboxesInventory.lootboxesList.Count < 4)
        {
            InventoryScript.Lootbox newLootbox = InventoryScript.Lootbox.DefaultValue();
            newLootbox.secToOpen = Constants.LootboxSecToOpenBase;
            // The open time grows once per league above the first, truncating at each step. League
            // 3 gets base × growth, truncated, then × growth again and truncated.
            for (int i = 1; i < leagueNumber; i++)
                newLootbox.secToOpen = (int)(newLootbox.secToOpen * Constants.LootboxSecToOpenGrowth);
            newLootbox.name = SmartLocalization.LanguageManager.Instance.GetTextValue("league_win_lootbox");
            // The "№" mark in the localized name is replaced with the league number.
            newLootbox.name = newLootbox.name.Replace("№", leagueNumber + string.Empty);
            // Guaranteed items are looked up by league number, so the table must have an entry at
            // that index.
            newLootbox.garanteedItems = Constants.DropAfterLvl[leagueNumber];
            newLootbox.randItemsCount = 3;
            newLootbox.imgIdx = 2;
            // This adds one random item per two leagues: randItemsCount = 3 + (league-1)/2, so
            // league 5 gives 5. The loop counts a copy of leagueNumber down, so a later Show still
            // shows this result.
            int leaguesLeft = leagueNumber;
            while (true)
            {
                leaguesLeft -= 2;
                if (leaguesLeft <= 0)
                    break;
                newLootbox.randItemsCount++;
            }

            InventoryScript.lootboxesInventory.lootboxesList.Add(newLootbox);
            // After the Add, Count - 1 is the new box's index, which is recorded so the harbor
            // screen can treat it as new.
            HarborUIScript.newLootboxesIdxes.Add(InventoryScript.lootboxesInventory.lootboxesList.Count - 1);
            InventoryScript.SaveLootboxes();
        }

        // Deleting the keys after the box is granted stops a later restore from granting it again.
        SecPlayerPrefs.SecurePlayerPrefs.DeleteKey("prev_league_result");
        SecPlayerPrefs.SecurePlayerPrefs.DeleteKey("prev_league_result_numb");
        SecPlayerPrefs.SecurePlayerPrefs.DeleteKey("prev_league_result_stars");
        SecPlayerPrefs.SecurePlayerPrefs.DeleteKey("prev_league_result_place");
    }

    public override void Hide()
    {
        if (!visible)
            return;
        base.Hide();
    }


    /// <summary>
    /// Sets the results for the next Show and also saves them, so they survive until the screen has
    /// been shown.
    /// </summary>
    public static void SetLeagueResults(bool win, int number, int stars, int place)
    {
        Debug.Log("league res: " + win);
        leagueResult = win;
        leagueNumber = number;
        leagueStarsCount = stars;
        leagueFinishPlace = place;

        SecPlayerPrefs.SecurePlayerPrefs.SetBool("prev_league_result", win);
        SecPlayerPrefs.SecurePlayerPrefs.SetInt("prev_league_result_numb", number);
        SecPlayerPrefs.SecurePlayerPrefs.SetInt("prev_league_result_stars", stars);
        SecPlayerPrefs.SecurePlayerPrefs.SetInt("prev_league_result_place", place);
    }

    private void RestorePrevLeagueResults()
    {
        // With no saved result, the static fields are left as they are.
        if (!SecPlayerPrefs.SecurePlayerPrefs.HasKey("prev_league_result"))
        {
            return;
        }

        leagueResult = SecPlayerPrefs.SecurePlayerPrefs.GetBool("prev_league_result");
        leagueNumber = SecPlayerPrefs.SecurePlayerPrefs.GetInt("prev_league_result_numb");
        leagueStarsCount = SecPlayerPrefs.SecurePlayerPrefs.GetInt("prev_league_result_stars");
        leagueFinishPlace = SecPlayerPrefs.SecurePlayerPrefs.GetInt("prev_league_result_place");
    }

    /// <summary>
    /// escHandler must be an EscHandlerMainMenu, or the cast throws.
    /// </summary>
    protected override void BeforeDeactivateSelf()
    {
        ((EscHandlerMainMenu)escHandler).PendingScreenClosed(this);
    }
}

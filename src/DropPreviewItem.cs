/*
 * Fills one drop-preview card in one of three modes: a hull or weapon card (newly received or
 * upgraded), a currency card, or a lootbox card. Each mode switches between itemInfoObj,
 * currencyBlock and lootboxBlock. Item modes spawn a pooled icon and build rich-text stat lines
 * from the InventoryScript tier tables, and the upgrade overloads show the difference between the
 * old and new tier. The currency mode displays the amount, adds it to the saved balance and keeps
 * type and count in currType and currCount. DoubleRaward then plays a rewarded video, and
 * onRewardedVideoClosed grants the same amount again and starts ShowFuseSequence, which counts the
 * label up to double unless Release interrupts it.
 */
using UnityEngine;
using UnityEngine.UI;
using SecPlayerPrefs;
using SmartLocalization;
using TMPro;
using SPStudios.Tools;
using AppodealAds.Unity.Common;
using AppodealAds.Unity.Api;
using System.Collections.Generic;

public class DropPreviewItem : MonoBehaviour, IRewardedVideoAdListener
{
    [SerializeField]
    private TextMeshProUGUI title;

    [SerializeField]
    private GameObject itemInfoObj;

    [SerializeField]
    private RectTransform itemImageContainer;

    [SerializeField]
    private RectTransform itemImageContainerHull;

    [SerializeField]
    private TextMeshProUGUI itemName;

    [SerializeField]
    private TextMeshProUGUI itemStats;

    [SerializeField]
    private TextMeshProUGUI lootboxName;

    [SerializeField]
    private Image[] itemTierIcons;

    [SerializeField]
    private Image currentFuzeProgress;

    [SerializeField]
    private Sprite tierFilledSprite;

    [SerializeField]
    private Sprite tierEmptySprite;

    /// <summary>
    /// The three colour strings are inserted verbatim into TextMeshPro text just before a number,
    /// so they only take effect as rich-text markup; the normal one ends the coloured run.
    /// </summary>
    [SerializeField]
    private string textColorGreenHex;

    [SerializeField]
    private string textColorRedHex;

    [SerializeField]
    private string textColorNormalHex;

    [SerializeField]
    private GameObject currencyBlock;

    [SerializeField]
    private GameObject lootboxBlock;

    [SerializeField]
    private GameObject[] currencyIcons;

    [SerializeField]
    private GameObject[] lootboxIcons;

    [SerializeField]
    private TextMeshProUGUI currencyCount;
		
		[SerializeField]
		private Button doubleForAdsBtn;

    /// <summary>
    /// Pooled icon spawned by the item overloads; Release hands it back to the pool and the next
    /// item overload replaces the reference.
    /// </summary>
    private GameObject itemIcon;

    /// <summary>
    /// Set to -1 by the item overloads and to 0, 1 or 2 by the currency overload;
    /// onRewardedVideoClosed branches on it to pick which balance to add currCount to a second
    /// time.
    /// </summary>
    private int currType;
    private int currCount;

    /// <summary>
    /// Static scratch reference, overwritten on each pass of the body-detail loops and shared by
    /// every card instance.
    /// </summary>
    private static UpgradeDetailScript upgradeDetail;

    /// <summary>
    /// Set by Release and cleared by onRewardedVideoClosed before the count coroutine starts; the
    /// coroutine clears it again when it stops early.
    /// </summary>
    private bool breakDoubleRewardSequence;

    /// <summary>
    /// Card for a newly received hull, showing its absolute hit points and active slot count rather
    /// than a difference.
    /// </summary>
    public void UpdateView(InventoryScript.InventoryHullData hull)
    {
        currType = -1;
        itemInfoObj.SetActive(true);
        currencyBlock.SetActive(false);
        lootboxBlock.SetActive(false);

        title.text = LanguageManager.Instance.GetTextValue("harbor_item-received");
        itemName.text = LanguageManager.Instance.GetTextValue("item_" + hull.name);
        // Icon i is filled when currentTier exceeds i, so tier 2 fills icons 0 and 1 and leaves
        // the rest empty.
        for (int i = 0; i < itemTierIcons.Length; i++)
            itemTierIcons[i].sprite = (hull.currentTier > i) ? tierFilledSprite : tierEmptySprite;

        // At the last tier (index tiers.Count - 1) the bar shows full; otherwise it is fuze points
        // over that tier's threshold, e.g. 30 of 120 gives 0.25. The float casts keep the result
        // from truncating to 0.
        if (hull.currentTier == InventoryScript.hullsData[hull.name].tiers.Count - 1)
            currentFuzeProgress.fillAmount = 1;
        else
            currentFuzeProgress.fillAmount = (float)hull.fuzePoints / (float)Constants.fuzePontsForLvlUp[hull.currentTier];

        // The pool key is the hull name plus "_ui"; if nothing spawns, the method returns before
        // the stats and icon placement.
        itemIcon = QuickPool.ObjectsPool.Spawn(hull.name + "_ui", Vector3.zero, Quaternion.identity);
        if (itemIcon == null)
        {
            Debug.Log("Can't spawn " + hull.name + "_ui");
            return;
        }

        InventoryHullIcon hullIcon = itemIcon.GetComponent<InventoryHullIcon>();
        int activeSlotsCount = 0;
        // Each slot object is switched by the matching activeSlots entry, so activeSlots must be
        // at least as long as CatSlots; the number of true entries becomes the slot figure in the
        // stats.
        for (int i = 0; i < hullIcon.CatSlots.Length; i++)
        {
            hullIcon.CatSlots[i].SetActive(hull.activeSlots[i]);
            if (hull.activeSlots[i])
                activeSlotsCount += 1;
        }

        // A body detail is shown once the hull's tier reaches that detail's EneabledAtTier.
        for (int i = 0; i < hullIcon.bodyUpgradeDetails.Length; i++)
        {
            upgradeDetail = hullIcon.bodyUpgradeDetails[i];
            upgradeDetail.gameObject.SetActive(hull.currentTier >= upgradeDetail.EneabledAtTier);
        }

        // Hit points are the tier's base hp scaled by hpFromNominal and truncated, e.g. 140 × 1.1
        // shows 154.
        itemStats.text = "<sprite=\"button_icons\" index=6>" + (int)(InventoryScript.hullsData[hull.name].tiers[hull.currentTier].hp * hull.hpFromNominal) + " <sprite=\"button_icons\" index=7>" + activeSlotsCount;

        RectTransform tr = itemIcon.GetComponent<RectTransform>();
        tr.SetParent(itemImageContainerHull);
        tr.localPosition = Vector3.zero;
        tr.localScale = Vector3.one;

    }

    /// <summary>
    /// Upgrade card for a hull; oldHull is used only for its tier, to compute the hit-point gain.
    /// </summary>
    public void UpdateView(InventoryScript.InventoryHullData hull, InventoryScript.InventoryHullData oldHull)
    {
        currType = -1;
        itemInfoObj.SetActive(true);
        currencyBlock.SetActive(false);
        lootboxBlock.SetActive(false);

        title.text = LanguageManager.Instance.GetTextValue("harbor_upgrade-complete");
        itemName.text = LanguageManager.Instance.GetTextValue("item_" + hull.name);
        for (int i = 0; i < itemTierIcons.Length; i++)
            itemTierIcons[i].sprite = (hull.currentTier > i) ? tierFilledSprite : tierEmptySprite;

        if (hull.currentTier == InventoryScript.hullsData[hull.name].tiers.Count - 1)
            currentFuzeProgress.fillAmount = 1;
        else
            currentFuzeProgress.fillAmount = (float)hull.fuzePoints / (float)Constants.fuzePontsForLvlUp[hull.currentTier];

        itemIcon = QuickPool.ObjectsPool.Spawn(hull.name + "_ui", Vector3.zero, Quaternion.identity);
        if (itemIcon == null)
        {
            Debug.Log("Can't spawn " + hull.name + "_ui");
            return;
        }

        InventoryHullIcon hullIcon = itemIcon.GetComponent<InventoryHullIcon>();
        int activeSlotsCount = 0;
        for (int i = 0; i < hullIcon.CatSlots.Length; i++)
        {
            hullIcon.CatSlots[i].SetActive(hull.activeSlots[i]);
            if (hull.activeSlots[i])
                activeSlotsCount += 1;
        }

        for (int i = 0; i < hullIcon.bodyUpgradeDetails.Length; i++)
        {
            upgradeDetail = hullIcon.bodyUpgradeDetails[i];
            upgradeDetail.gameObject.SetActive(hull.currentTier >= upgradeDetail.EneabledAtTier);
        }

        // Shows the hp gain between the old and new tier, scaled and truncated, always coloured
        // green with a plus, e.g. tiers of 100 and 140 with factor 1.1 show +44.
        itemStats.text = "<sprite=\"button_icons\" index=6>" + textColorGreenHex + "+" + (int)((InventoryScript.hullsData[hull.name].tiers[hull.currentTier].hp - InventoryScript.hullsData[hull.name].tiers[oldHull.currentTier].hp) * hull.hpFromNominal) + textColorNormalHex + " <sprite=\"button_icons\" index=7>" + activeSlotsCount;

        RectTransform tr = itemIcon.GetComponent<RectTransform>();
        tr.SetParent(itemImageContainerHull);
        tr.localPosition = Vector3.zero;
        tr.localScale = Vector3.one;
    }

    /// <summary>
    /// Card for a newly received weapon, with absolute damage, reload and crit values.
    /// </summary>
    public void UpdateView(InventoryScript.InventoryWeaponData weapon)
    {
        currType = -1;
        itemInfoObj.SetActive(true);
        currencyBlock.SetActive(false);
        lootboxBlock.SetActive(false);

        title.text = LanguageManager.Instance.GetTextValue("harbor_item-received");
        itemName.text = LanguageManager.Instance.GetTextValue("item_" + weapon.name);
        // The first sprite index is 8 plus the weapon type, so type 2 uses index 10. Only the
        // damage sum is truncated before multishot multiplies it, e.g. 10 × 1.05 + 2 × 1 = 12.5 →
        // 12, × 3 = 36.
        itemStats.text =
            "<sprite=\"button_icons\" index=" + (8 + InventoryScript.weaponsData[weapon.name].type) + ">"
            + (int)(InventoryScript.weaponsData[weapon.name].tiers[weapon.currentTier].dmg * weapon.dmgFromNominal + InventoryScript.weaponsData[weapon.name].tiers[weapon.currentTier].extraDmg * weapon.extraDmgFromNominal) * InventoryScript.weaponsData[weapon.name].multishot
            + " <sprite=\"button_icons\" index=12>"
            + (InventoryScript.weaponsData[weapon.name].tiers[weapon.currentTier].reload * weapon.realodFromNominal).ToString("F2")
            + " SEC <sprite=\"button_icons\" index=13>"
            + (InventoryScript.weaponsData[weapon.name].tiers[weapon.currentTier].critChance * weapon.critChanceFromNominal).ToString("F2") + "%";
        for (int i = 0; i < itemTierIcons.Length; i++)
            itemTierIcons[i].sprite = (weapon.currentTier > i) ? tierFilledSprite : tierEmptySprite;

        if (weapon.currentTier == InventoryScript.weaponsData[weapon.name].tiers.Count - 1)
            currentFuzeProgress.fillAmount = 1;
        else
            currentFuzeProgress.fillAmount = (float)weapon.fuzePoints / (float)Constants.fuzePontsForLvlUp[weapon.currentTier];

        // Weapon icons are pooled per tier, keyed by name plus "_ui_level" plus the tier number.
        itemIcon = QuickPool.ObjectsPool.Spawn(weapon.name + "_ui_level" + weapon.currentTier, Vector3.zero, Quaternion.identity);
        if (itemIcon == null)
            return;
        RectTransform tr = itemIcon.GetComponent<RectTransform>();
        tr.SetParent(itemImageContainer);
        tr.localPosition = Vector3.zero;
        tr.localScale = Vector3.one;

        // Only reached when the icon spawned. The first type-2 weapon shown sets a one-time key
        // and stores that weapon's name for the install tutorial; later type-2 drops skip this
        // because the key exists.
        if (InventoryScript.weaponsData[weapon.name].type == 2 && !SecurePlayerPrefs.HasKey("first_sniper_dropped"))
        {
            SecurePlayerPrefs.SetBool("first_sniper_dropped", true);
            SecurePlayerPrefs.SetString("show_item_install_tutor", weapon.name);
        }
    }

    /// <summary>
    /// Upgrade card for a weapon, showing signed, coloured differences between the old and new
    /// tier.
    /// </summary>
    public void UpdateView(InventoryScript.InventoryWeaponData weapon, InventoryScript.InventoryWeaponData oldWeapon)
    {
        currType = -1;
        itemInfoObj.SetActive(true);
        currencyBlock.SetActive(false);
        lootboxBlock.SetActive(false);

        title.text = LanguageManager.Instance.GetTextValue("harbor_upgrade-complete");
        itemName.text = LanguageManager.Instance.GetTextValue("item_" + weapon.name);

        System.Text.StringBuilder text = new System.Text.StringBuilder();
        // Here the whole scaled difference, multishot included, is truncated at once, e.g. a raw
        // damage gain of 2.5 with multishot 2 gives 5.
        int dmg = (int)(((InventoryScript.weaponsData[weapon.name].tiers[weapon.currentTier].dmg - InventoryScript.weaponsData[weapon.name].tiers[oldWeapon.currentTier].dmg) * weapon.dmgFromNominal 
                    + (InventoryScript.weaponsData[weapon.name].tiers[weapon.currentTier].extraDmg - InventoryScript.weaponsData[weapon.name].tiers[oldWeapon.currentTier].extraDmg)  * weapon.extraDmgFromNominal) * InventoryScript.weaponsData[weapon.name].multishot);
        float reload = (InventoryScript.weaponsData[weapon.name].tiers[weapon.currentTier].reload - InventoryScript.weaponsData[weapon.name].tiers[oldWeapon.currentTier].reload) * weapon.realodFromNominal;
        float critChance = (InventoryScript.weaponsData[weapon.name].tiers[weapon.currentTier].critChance - InventoryScript.weaponsData[weapon.name].tiers[oldWeapon.currentTier].critChance) * weapon.critChanceFromNominal;

        text.Append("<sprite=\"button_icons\" index=");
        text.Append(8 + InventoryScript.weaponsData[weapon.name].type);
        text.Append(">");

        if (dmg >= 0)
            text.Append(textColorGreenHex).Append("+");
        else
            text.Append(textColorRedHex);
        text.Append(dmg).Append(" <sprite=\"button_icons\" index=12>");

        // A reload change of zero or less is green because a shorter reload counts as a gain. A
        // zero change gets an explicit minus, so it reads -0.00, while negative values already
        // format with their own sign. An increase is red with a plus.
        if (reload <= 0)
        {
            text.Append(textColorGreenHex);
            if (reload > -0.001f)
                text.Append("-");
        }
        else
            text.Append(textColorRedHex).Append("+");
        text.Append(reload.ToString("F2")).Append(" SEC <sprite=\"button_icons\" index=13>");

        if (critChance >= 0)
            text.Append(textColorGreenHex).Append("+");
        else
            text.Append(textColorRedHex);
        text.Append(critChance.ToString("F2")).Append("%");

        itemStats.text = text.ToString();

        for (int i = 0; i < itemTierIcons.Length; i++)
            itemTierIcons[i].sprite = (weapon.currentTier > i) ? tierFilledSprite : tierEmptySprite;

        if (weapon.currentTier == InventoryScript.weaponsData[weapon.name].tiers.Count - 1)
            currentFuzeProgress.fillAmount = 1;
        else
            currentFuzeProgress.fillAmount = (float)weapon.fuzePoints / (float)Constants.fuzePontsForLvlUp[weapon.currentTier];

        itemIcon = QuickPool.ObjectsPool.Spawn(weapon.name + "_ui_level" + weapon.currentTier, Vector3.zero, Quaternion.identity);
        if (itemIcon == null)
            return;
        RectTransform tr = itemIcon.GetComponent<RectTransform>();
        tr.SetParent(itemImageContainer);
        tr.localPosition = Vector3.zero;
        tr.localScale = Vector3.one;
    }

    /// <summary>
    /// Currency card. Besides showing the amount, every call adds count to the stored balance, so
    /// showing the same drop twice grants it twice.
    /// </summary>
    public void UpdateView(int currencyType, int count, bool doubleAvailible)
    {
        title.text = LanguageManager.Instance.GetTextValue("harbor_item-received");
        currType = currencyType;
        currCount = count;
        itemInfoObj.SetActive(false);
        currencyBlock.SetActive(true);
        lootboxBlock.SetActive(false);

        for (int i = 0; i < currencyIcons.Length; i++)
            currencyIcons[i].SetActive(i == currencyType);

        currencyCount.text = count + string.Empty;
		
		// The double button appears only when the caller allows it and a rewarded video can be
		// shown right now.
		doubleForAdsBtn.gameObject.SetActive (doubleAvailible && Appodeal.canShow(Appodeal.REWARDED_VIDEO));

        // Type 0 and type 1 are kept as floats and read back truncated to int. Any other type
        // value goes to the integer mana balance.
        if (currencyType == 0)
        {
			int curr = 0;
            if (SecurePlayerPrefs.HasKey("money"))
                curr = (int)SecurePlayerPrefs.GetFloat("money");
            curr += count;
            SecurePlayerPrefs.SetFloat("money", curr);
        }
        else if(currencyType == 1)
        {
			int curr = 0;
            if (SecurePlayerPrefs.HasKey("ruby"))
                curr = (int)SecurePlayerPrefs.GetFloat("ruby");
            curr += count;
            SecurePlayerPrefs.SetFloat("ruby", curr);
        }
        else
        {
			int curr = 0;
            if (SecurePlayerPrefs.HasKey("current_mana"))
                curr = SecurePlayerPrefs.GetInt("current_mana");
            curr += count;
            SecurePlayerPrefs.SetInt("current_mana", curr);
        }
    }

    /// <summary>
    /// Lootbox card; the name is shown as stored, not looked up in the localisation tables, and
    /// only the icon whose index equals imgIdx is active.
    /// </summary>
    public void UpdateView(InventoryScript.Lootbox lootbox)
    {
        title.text = LanguageManager.Instance.GetTextValue("harbor_item-received");
        itemInfoObj.SetActive(false);
        currencyBlock.SetActive(false);
        lootboxBlock.SetActive(true);

        lootboxName.text = lootbox.name;
        for(int i =0;i < lootboxIcons.Length; i++)
        {
            lootboxIcons[i].SetActive(i == lootbox.imgIdx);
        }
    }

    /// <summary>
    /// Stops a running count animation. The coroutine clears the flag when it sees it, and a new
    /// count clears it when it starts. Also returns the icon to the pool, once.
    /// </summary>
    public void Release ()
    {
        breakDoubleRewardSequence = true;
        CancelInvoke("ShowFuseSequence");
        if(itemIcon != null)
            QuickPool.ObjectsPool.Despawn(itemIcon);
        itemIcon = null;
    }

    /// <summary>
    /// Does nothing beyond the click sound unless a rewarded video is already loaded. The button is
    /// disabled while the video plays so a second tap cannot start another.
    /// </summary>
    public void DoubleRaward ()
    {
        SPStudios.Tools.Singletons.Get<SfxManager>().PlayButtonClick();
        if(Appodeal.isLoaded(Appodeal.REWARDED_VIDEO))
        {
            Appodeal.setRewardedVideoCallbacks(this);
            Appodeal.show(Appodeal.REWARDED_VIDEO, "Gameplay_resurrection");
            doubleForAdsBtn.interactable = false;
        }
    }

    /// <summary>
    /// These empty handlers exist to satisfy IRewardedVideoAdListener; only the closed callback
    /// acts.
    /// </summary>
    public void onRewardedVideoFailedToLoad()
    {
    }

    public void onRewardedVideoShown()
    {
    }

    /// <summary>
    /// Unregisters this card first so later videos do not call back into it.
    /// </summary>
    public void onRewardedVideoClosed (bool finished)
    {
        Appodeal.setRewardedVideoCallbacks(null);
        // On an unfinished video the button is re-enabled only if another video can be shown.
        if (!finished)
        {
            doubleForAdsBtn.interactable = Appodeal.canShow(Appodeal.REWARDED_VIDEO);
            return;
        }
        doubleForAdsBtn.gameObject.SetActive(false);
        // Grants currCount a second time, bringing the total to double. Analytics is tracked for
        // the first two types only, not for mana.
        if (currType == 0)
        {
			int curr = 0;
            if (SecurePlayerPrefs.HasKey("money"))
                curr = (int)SecurePlayerPrefs.GetFloat("money");
            curr += currCount;
            SecurePlayerPrefs.SetFloat("money", curr);
            AnalyticsEventsHandler.TrackCurrencyReceive("Piastre", currCount, "AdsDouble", "double reward");
        }
        else if (currType == 1)
        {
			int curr = 0;
            if (SecurePlayerPrefs.HasKey("ruby"))
                curr = (int)SecurePlayerPrefs.GetFloat("ruby");
            curr += currCount;
            SecurePlayerPrefs.SetFloat("ruby", curr);
            AnalyticsEventsHandler.TrackCurrencyReceive("Ruby", currCount, "AdsDouble", "double reward");
        }
        else
        {
			int curr = 0;
            if (SecurePlayerPrefs.HasKey("current_mana"))
                curr = SecurePlayerPrefs.GetInt("current_mana");
            curr += currCount;
            SecurePlayerPrefs.SetInt("current_mana", curr);
        }

        // Cleared before starting so a Release that happened earlier does not abort the new count.
        breakDoubleRewardSequence = false;
        StartCoroutine(ShowFuseSequence());
    }

    public void onRewardedVideoLoaded(bool precache)
    {
    }

    public void onRewardedVideoFinished(double amount, string name)
    {
    }


    /// <summary>
    /// Counts the label from currCount up to twice currCount over about one second of unscaled
    /// time, so slow motion does not stretch it; it starts after a 0.1 s scaled delay.
    /// </summary>
    private System.Collections.IEnumerator ShowFuseSequence ()
    {
        yield return new WaitForSeconds(0.1f);

        // Created once, with the unscaled frame time at that moment, and reused for each step.
        WaitForSecondsRealtime waitTime = new WaitForSecondsRealtime(Time.unscaledDeltaTime);

        Singletons.Get<SfxManager>().SetCounterSoundPlaying(true);
        float timer = 1;

        while(timer >= 0)
        {
            if (timer < 0)
                timer = 0;
            // Shows currCount plus a lerped share of it as the timer falls from 1, e.g. 50 with
            // timer 0.4 shows 50 + 30 = 80.
            currencyCount.text = (currCount + (int)Mathf.Lerp(0, (float)currCount, 1 - timer)) + string.Empty;
            // An interrupt consumes the flag and jumps straight to the final value below.
            if(breakDoubleRewardSequence)
            {
                breakDoubleRewardSequence = false;
                break;
            }

            yield return waitTime;
            timer -= Time.unscaledDeltaTime;
        }

        // Sets the exact doubled figure, which the lerp steps may stop short of, then stops the
        // counter sound and plays the finish sound.
        currencyCount.text = (currCount * 2) + string.Empty;
        Singletons.Get<SfxManager>().SetCounterSoundPlaying(false);
        Singletons.Get<SfxManager>().PlayDoubleRewardFinish();
        yield return null;
    }

    
}

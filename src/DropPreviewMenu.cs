/*
 * Shows a level's drop in pages of DropPreviewItem cards inside a scroll area. Callers first pass
 * the currency amounts through SetCurrencyDrop and queue item cards with AddItem; Show then
 * displays the first page. The first page holds only the piastre card, which offers the doubling
 * option; the next page holds the queued items plus the ruby and mana cards. TakeDrop animates the
 * page out and schedules ShowNextDrop, and once allDropTaken is set it leaves, either back on the
 * map or to the main menu. Deactivation releases and despawns visible cards and clears the queue.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using SmartLocalization;
using SPStudios.Tools;
using SecPlayerPrefs;
using TMPro;
using AppodealAds.Unity.Api;

public class DropPreviewMenu : BaseUIMenu
{
    private List<DropPreviewItem> visibleItems;
    private List<DropPreviewItem> itemsToShowNext;

    [SerializeField]
    private RectTransform scrollContent;
    [SerializeField]
    private ScrollRect scroll;

	[SerializeField]
	private bool onMapScene;

    /// <summary>
    /// Set when the page being shown is the last, so the next TakeDrop leaves instead of paging.
    /// </summary>
    private bool allDropTaken = false;


    [SerializeField]
    private UiTopPanel topPanel;

    [SerializeField]
    private AbilitiesPanel abilityPanel;

	[SerializeField]
	private Button takeDropBtn;

	/// <summary>
	/// One-time request, cleared when consumed, for the map scene to show its post-gameplay content
	/// when this menu deactivates.
	/// </summary>
	public static bool MustShowMapStuff = false;



    int dropRuby;
    int dropMana;
    int dropPiastre;

    public void SetCurrencyDrop (int piastre, int ruby, int mana)
    {
        dropPiastre = piastre;
        dropRuby = ruby;
        dropMana = mana;
    }


    public void AddItem (DropPreviewItem item)
    {
        if (itemsToShowNext == null)
            itemsToShowNext = new List<DropPreviewItem>();

        itemsToShowNext.Add(item);
    }


    private void PlaceItemInContent (DropPreviewItem item)
    {
        RectTransform tr = item.GetComponent<RectTransform>();
        tr.SetParent(scrollContent);
        tr.localScale = Vector3.one;
    }

    /// <summary>
    /// Ignores a second Show while already visible, and resets allDropTaken so a new drop starts
    /// from the first page.
    /// </summary>
    public override void Show(bool goingBack = false) {
		if (visible)
			return;
		
		base.Show(goingBack);
		allDropTaken = false;
		ShowNextDrop ();
    }

    /// <summary>
    /// Cards are placed 1100 apart and centred on zero: three cards sit at -1100, 0 and 1100 in a
    /// 3300-wide content. Scrolling is enabled only above two cards, with the content offset to 550
    /// × (count - 1), here 1100; with one or two cards the content sits at zero and cannot scroll.
    /// </summary>
    private void UpdateDropItems ()
    {
        Vector2 newPos = Vector2.zero;
        newPos.x = -550 * (visibleItems.Count - 1);

        for(int i =0;i < visibleItems.Count; i++)
        {
            RectTransform tr = visibleItems[i].GetComponent<RectTransform>();
            tr.anchoredPosition = newPos;
            newPos.x += 1100;
        }

        newPos = scrollContent.sizeDelta;
        newPos.x = visibleItems.Count * 1100;
        scrollContent.sizeDelta = newPos;

        if(visibleItems.Count > 2)
        {
            scroll.enabled = true;
            newPos.x = 550 * (visibleItems.Count - 1);
            scrollContent.anchoredPosition = newPos;
        }
        else
        {
            newPos = Vector2.zero;
            scrollContent.anchoredPosition = newPos;
            scroll.enabled = false;
        }
    }
	
	/// <summary>
	/// Releasing each card before despawning it stops its count animation and returns its icon to
	/// the pool.
	/// </summary>
	protected override void BeforeDeactivateSelf() {
        base.BeforeDeactivateSelf();

        if (visibleItems == null)
            visibleItems = new List<DropPreviewItem>();
        
        for (int i = 0; i < visibleItems.Count; i++)
        {
            visibleItems[i].Release();
            QuickPool.ObjectsPool.Despawn(visibleItems[i].gameObject);
        }

        if (itemsToShowNext != null)
            itemsToShowNext.Clear();
        visibleItems.Clear();
		
		if (!onMapScene)
			return;
		
		if (!MustShowMapStuff)
			return;
		
		MustShowMapStuff = false;
		((EscHandlerMainMenu)escHandler).mapSceneMngr.ShowStuffAfterGameplay ();
    }

    /// <summary>
    /// Balances were already written when each currency card was built, so this only refreshes the
    /// panels.
    /// </summary>
    public void TakeDrop ()
    {
        topPanel.RefreshCurrency();
        abilityPanel.UpdateMana();
        sfxManager.PlayPurchasePiastreSound();

        if (allDropTaken)
        {
			if (onMapScene) {
				escHandler.BackByStack ();
			} else {
            	ToMainMenu();
			}
        }
        else
        {
			takeDropBtn.interactable = false;
			mAnimator.SetBool ("take_drop_btn_visible", false);
			mAnimator.SetBool ("drop_visible", false);
			// The next page is built after a 0.34 s delay, with the button disabled until
			// ShowNextDrop re-enables it.
			Invoke ("ShowNextDrop", 0.34f);
        }
    }


    /// <summary>
    /// Clears the current page, then builds the next. Setting dropPiastre to -1 makes the following
    /// call take the second branch. With piastre only and nothing else, the first page is already
    /// the last.
    /// </summary>
    private void ShowNextDrop ()
    {
        if (visibleItems == null)
            visibleItems = new List<DropPreviewItem>();

        if (itemsToShowNext == null)
            itemsToShowNext = new List<DropPreviewItem>();

        for (int i = 0; i < visibleItems.Count; i++)
        {
            visibleItems[i].Release();
            QuickPool.ObjectsPool.Despawn(visibleItems[i].gameObject);
        }
        visibleItems.Clear();

        if (dropPiastre > 0)
        {
            GameObject toSpawn = QuickPool.ObjectsPool.Spawn("DropPreviewItem", Vector3.zero, Quaternion.identity);
            DropPreviewItem spawned = toSpawn.GetComponent<DropPreviewItem>();
            spawned.UpdateView(0, dropPiastre, true);
            visibleItems.Add(spawned);
            PlaceItemInContent(spawned);
            dropPiastre = -1;

            if (dropRuby <= 0 && dropMana <= 0 && itemsToShowNext.Count == 0)
                allDropTaken = true;

        }
        else
        {

            for (int i = 0; i < itemsToShowNext.Count; i++)
            {
                PlaceItemInContent(itemsToShowNext[i]);
                visibleItems.Add(itemsToShowNext[i]);
            }

            if (dropRuby > 0)
            {
                GameObject toSpawn = QuickPool.ObjectsPool.Spawn("DropPreviewItem", Vector3.zero, Quaternion.identity);
                DropPreviewItem spawned = toSpawn.GetComponent<DropPreviewItem>();
                spawned.UpdateView(1, dropRuby, false);
                PlaceItemInContent(spawned);
                visibleItems.Add(spawned);
            }

            if (dropMana > 0)
            {
                GameObject toSpawn = QuickPool.ObjectsPool.Spawn("DropPreviewItem", Vector3.zero, Quaternion.identity);
                DropPreviewItem spawned = toSpawn.GetComponent<DropPreviewItem>();
                spawned.UpdateView(2, dropMana, false);
                PlaceItemInContent(spawned);
                visibleItems.Add(spawned);
            }

            allDropTaken = true;
        }

        UpdateDropItems();
        mAnimator.SetBool("drop_visible", true);
		takeDropBtn.interactable = true;
        mAnimator.SetBool ("take_drop_btn_visible", true);
    }

    /// <summary>
    /// Saves missions and achievements before singletons are unregistered, and restores normal time
    /// scale before leaving for the main menu.
    /// </summary>
    private void ToMainMenu ()
    {
        MissionsControllerScript.SaveActiveMissions();
        AchievementHandler.SaveAchivementProgress();
        Singletons.UnregisterAllSingletons();
        SpecialEffectsHelper.SlowMotion(1f);
        SecurePlayerPrefs.SetBool("return_from_lvl", true);
        escHandler.lvlComplete.GoToMainMenu();
    }

    public override void Hide() {
        if (!visible)
            return;
        base.Hide();
		mAnimator.SetBool ("take_drop_btn_visible", false);
		mAnimator.SetBool ("drop_visible", false);
	}
}

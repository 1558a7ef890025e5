/*
 * Runs the shop menu, with sections of piastre packs, ruby in-app packs and lootboxes. Show fills
 * price and amount labels from Constants and IapHandler, resets the content position, gives each
 * partition marker the screen edges and selects the first filter tab. HandlePartitionChange lights
 * the tab of the lowest-typed visible section. ToggleFilter tweens the content to a chosen
 * section, with user scrolling off until the tween ends. BuyPiastrePack and BuyLootbox spend
 * rubies kept in SecurePlayerPrefs, report analytics and refresh the top panel; BuyLootbox also
 * hands a built box to the opening menu.
 */
using UnityEngine;
using TMPro;
using SecPlayerPrefs;
using DG.Tweening;

public class ShopDialog : BaseUIMenu
{
    /// <summary>
    /// Show reads Constants.PiastresPackPrices and PiastresPackAmount at every index of
    /// piastrePackPrices, so the two arrays pair up by index.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI[]
      piastrePackPrices
    , piastrePackAmounts;

    [SerializeField] private TextMeshProUGUI 
          IapPack1Amount
        , IapPack2Amount
        , IapPack3Amount
        , IapPack4Amount
        , IapPack5Amount
        , IapPack6Amount;

    [SerializeField] private RectTransform contentRect;
    [SerializeField] private UnityEngine.UI.ScrollRect scroll;
    [SerializeField] private GameObject restorePurchasesBtn;

    [SerializeField] private TextMeshProUGUI
          IapPack1Price
        , IapPack2Price
        , IapPack3Price
        , IapPack4Price
        , IapPack5Price
        , IapPack6Price;

    [SerializeField] private Animator[] filterTogglesAnimators;

    [SerializeField] private TextMeshProUGUI[] lootboxPrices;

    [SerializeField]
    private ShopFirstItemOfPartition[]
        partitionMarkers;

    [SerializeField]
    private RectTransform
          LeftScreenEdge
        , RightScreenEdge
        , canvasRect;
    
    /// <summary>
    /// i is a field reused as the loop counter by these methods. minVisibleItemType and
    /// currentTabIdx hold section types that double as filter tab indices.
    /// </summary>
    int i, minVisibleItemType, currentTabIdx;

    public void Awake()
    {
        restorePurchasesBtn.SetActive(false);
    }

    public override void Show(bool goingBack = false)
    {
        // Returns early when already open, so labels, tabs and scroll position are not reset
        // again.
        if (visible) return;
        base.Show(goingBack);

        for (i = 0; i < piastrePackPrices.Length; i++)
        {
            // Appends a TextMeshPro inline sprite from "button_icons". In these labels index 1
            // accompanies ruby values and index 0 piastre values.
            piastrePackPrices[i].text = Constants.PiastresPackPrices[i] + "<sprite=\"button_icons\" index=\"1\">";
            piastrePackAmounts[i].text = "<sprite=\"button_icons\" index=\"0\">" + Constants.PiastresPackAmount[i];
        }

        IapPack1Amount.text = "<sprite=\"button_icons\" index=\"1\">" + Constants.IapRubyPack1Amount;
        IapPack2Amount.text = "<sprite=\"button_icons\" index=\"1\">" + Constants.IapRubyPack2Amount;
        IapPack3Amount.text = "<sprite=\"button_icons\" index=\"1\">" + Constants.IapRubyPack3Amount;
        IapPack4Amount.text = "<sprite=\"button_icons\" index=\"1\">" + Constants.IapRubyPack4Amount;
        IapPack5Amount.text = "<sprite=\"button_icons\" index=\"1\">" + Constants.IapRubyPack5Amount;
        IapPack6Amount.text = "<sprite=\"button_icons\" index=\"1\">" + Constants.IapRubyPack6Amount;

        // IAP prices come from IapHandler as ready-made strings and are shown unchanged.
        IapPack1Price.text = IapHandler.pack1Price;
        IapPack2Price.text = IapHandler.pack2Price;
        IapPack3Price.text = IapHandler.pack3Price;
        IapPack4Price.text = IapHandler.pack4Price;
        IapPack5Price.text = IapHandler.pack5Price;
        IapPack6Price.text = IapHandler.pack6Price;

        for (i = 0; i < lootboxPrices.Length; i++)
        {
            lootboxPrices[i].text = Constants.LootboxPrices[i] + "<sprite=\"button_icons\" index=\"1\">";
        }

        // Resets the content to a fixed start position each time the shop opens; skipped when no
        // content is assigned.
        if(contentRect != null)
            contentRect.localPosition = new Vector3(7700f, 0f);

        // init partition markers
        for (i = 0; i < partitionMarkers.Length; i++)
        {
            // Bounds are the world x of the two edge markers, read at show time.
            partitionMarkers[i].SetBounds(LeftScreenEdge.position.x, RightScreenEdge.position.x);
        }

        for (i = 0; i < filterTogglesAnimators.Length; i++)
        {
            // Tab 0 starts selected; every other tab is marked untoggled.
            filterTogglesAnimators[i].SetBool("untoggled", i != 0);
        }

        currentTabIdx = 0;

        // The first-entry analytics event is sent once per stored profile, since the key is
        // written right after.
        if (!SecurePlayerPrefs.HasKey("first_non_motive_shop_open"))
        {
            AnalyticsEventsHandler.DesignEvent("Store: First Non Motivated Store Enter");
            SecurePlayerPrefs.SetBool("first_non_motive_shop_open", true);
        }
    }
    public override void Hide()
    {
        if (!visible) return;
        base.Hide();

        for (i = 0; i < filterTogglesAnimators.Length; i++)
        {
            // Clears untoggled on all tabs when closing.
            filterTogglesAnimators[i].SetBool("untoggled", false);
        }
    }

    public void HandlePartitionChange()
    {
        // 500 marks "nothing found". If it survives the loop, no section was visible and the tab
        // is left alone.
        minVisibleItemType = 500;
        for (i = 0; i < partitionMarkers.Length; i++)
        {
            // Calling both checks in this order leaves visible true when both edge markers are
            // inside the bounds and false when either is outside, whatever state the latches held.
            partitionMarkers[i].BecameInVisible();
            partitionMarkers[i].BecameVisible();

            if(partitionMarkers[i].visible)
            {
                // The lowest visible type wins. With sections 1 and 2 both on screen, tab 1 is
                // selected.
                if(partitionMarkers[i].Type < minVisibleItemType)
                    minVisibleItemType = partitionMarkers[i].Type;
            }
        }

        // Tabs are re-animated only when the selected type actually changes.
        if(minVisibleItemType < 500 && minVisibleItemType != currentTabIdx)
        {
            currentTabIdx = minVisibleItemType;
            for (i = 0; i < filterTogglesAnimators.Length; i++)
            {
                filterTogglesAnimators[i].SetBool("untoggled", i != currentTabIdx);
            }
        }
    }

    public void ToggleFilter(int type)
    {
        for (i = 0; i < partitionMarkers.Length; i++)
        {
            // Only the marker flagged isStart for that type is a scroll target; the first match
            // ends the search.
            if(partitionMarkers[i].Type == type && partitionMarkers[i].isStart)
            {
                // Turning scrolling off keeps a drag from fighting the tween.
                // OnScrollMovedToSelectedType turns it back on.
                scroll.enabled = false;
                // set pos to partition start
                Vector2 contentPos = contentRect.anchoredPosition;
                // Example: a marker at anchored x 3000 on a 1920-wide canvas gives -3000 - 960 +
                // 550 = -3410.
                contentPos.x = -partitionMarkers[i].mRect.anchoredPosition.x - canvasRect.rect.width * 0.5f + 550f;

                DOTween.To(() => contentRect.anchoredPosition, x => contentRect.anchoredPosition = x, contentPos, 1f)
                    .SetEase(Ease.InOutQuad)
                    .OnComplete(OnScrollMovedToSelectedType)
                    .Play();
                break;
            }
        }

        // Tabs switch at once, before the tween ends. If no marker matched, only the tabs change.
        for (i = 0; i < filterTogglesAnimators.Length; i++)
        {
            filterTogglesAnimators[i].SetBool("untoggled", i != type);
        }
    }

    void OnScrollMovedToSelectedType()
    {
        scroll.enabled = true;
    }

    public void BuyPiastrePack(int idx)
    {
        // Balances are stored as floats and truncated to int; a missing key counts as zero.
        int ruby = 0;
        if (SecurePlayerPrefs.HasKey("ruby"))
            ruby = (int)SecurePlayerPrefs.GetFloat("ruby");

        // An equal balance is enough: 50 rubies buy a 50-ruby pack, leaving 0.
        if(ruby >= Constants.PiastresPackPrices[idx])
        {
            ruby -= Constants.PiastresPackPrices[idx];

            int money = 0;
            if (SecurePlayerPrefs.HasKey("money"))
                money = (int)SecurePlayerPrefs.GetFloat("money");

            money += Constants.PiastresPackAmount[idx];

            SecurePlayerPrefs.SetFloat("ruby", ruby);
            SecurePlayerPrefs.SetFloat("money", money);

            AnalyticsEventsHandler.TrackCurrencySpent("Ruby", Constants.PiastresPackPrices[idx],
                "Shop", "Buy Piastre Pack " + idx);

            AnalyticsEventsHandler.TrackCurrencyReceive("Piastre", Constants.PiastresPackAmount[idx],
                "Purchase", "Buy Piastre Pack " + idx);

            ((EscHandlerMainMenu)escHandler).topPanel.RefreshCurrency();
            // Any exception from the sound call is swallowed, so the already-saved purchase
            // finishes normally.
            try
            {
                SPStudios.Tools.Singletons.Get<SfxManager>().PlayPurchaseRubySound();
                
            }
            catch (System.Exception)
            {
            }
        }
        else
        {
            try
            {
                SPStudios.Tools.Singletons.Get<SfxManager>().PlayButtonClick();
            }
            catch (System.Exception)
            {
            }

            // Tells the not-enough-currency dialog which purchase failed, e.g. "buy piastre
            // pack2".
            escHandler.NotEnoughCurrency.Show("buy piastre pack" + idx);
        }

    }
    public void BuyLootbox(int idx)
    {
        int ruby = 0;
        if (SecurePlayerPrefs.HasKey("ruby"))
            ruby = (int)SecurePlayerPrefs.GetFloat("ruby");
        
        // Short on rubies: plays a click, shows the dialog, and spends nothing.
        if(ruby < Constants.LootboxPrices[idx])
        {
            SPStudios.Tools.Singletons.Get<SfxManager>().PlayButtonClick();
            escHandler.NotEnoughCurrency.Show("buy lootbox" + idx);
            return;
        }
        
        ruby -= Constants.LootboxPrices[idx];
        SecurePlayerPrefs.SetFloat("ruby", ruby);

        AnalyticsEventsHandler.TrackCurrencySpent("Ruby", Constants.LootboxPrices[idx], "Shop", "Buy Lootbox " + idx);
        
        ((EscHandlerMainMenu)escHandler).topPanel.RefreshCurrency();
        SPStudios.Tools.Singletons.Get<SfxManager>().PlayPurchaseRubySound();

        // The box gets no random items. Its whole content goes into garanteedItems as a
        // comma-separated list of tier names.
        InventoryScript.Lootbox box = InventoryScript.Lootbox.DefaultValue();
        box.randItemsCount = 0;
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        // idx 0 builds the wooden box, 1 metal, 2 golden and 3 hull; any other value builds the
        // cat box.
        if(idx == 0)
        {
            for (i = 0; i < Constants.WoodenLootboxItemsCount; i++)
            {
                sb.Append("wooden");
                // A comma follows all entries but the last, so a count of 3 gives
                // "wooden,wooden,wooden".
                if (i != Constants.WoodenLootboxItemsCount - 1) sb.Append(',');
            }
        }
        else if (idx == 1)
        {
            // metal
            for (i = 0; i < Constants.MetalLootboxMetalItemsCount; i++)
            {
                sb.Append("metal");
                // The second loop continues from where i stopped, and separators test the box's
                // total count. The list therefore holds MetalLootboxItemsCount entries, metal
                // first. For example, 2 metal of 4 gives "metal,metal,wooden,wooden".
                if (i != Constants.MetalLootboxItemsCount - 1) sb.Append(',');
            }
            // wooden
            for(; i < Constants.MetalLootboxItemsCount; i++)
            {
                sb.Append("wooden");
                if (i != Constants.MetalLootboxItemsCount - 1) sb.Append(',');
            }
        }
        else if (idx == 2)
        {
            // golden
            for (i = 0; i < Constants.GoldenLootboxGoldItemsCount; i++)
            {
                sb.Append("golden");
                if (i != Constants.GoldenLootboxItemsCount - 1) sb.Append(',');
            }
            // wooden/metal
            for (; i < Constants.GoldenLootboxItemsCount; i++)
            {
                // Integer Range(0,101) returns 0 to 100. Its 51 even values give wooden and its 50
                // odd values give metal.
                sb.Append(UnityEngine.Random.Range(0, 101) % 2 == 0 ? "wooden" : "metal");
                if (i != Constants.GoldenLootboxItemsCount - 1) sb.Append(',');
            }
        } else if(idx == 3)
        {
            // golden
            for (i = 0; i < Constants.HullLootboxGoldItemCount; i++)
            {
                // Same golden-then-random layout as idx 2, with hull_ names.
                sb.Append("hull_golden");
                if (i != Constants.HullLootboxItemCount - 1) sb.Append(',');
            }
            // wooden/metal
            for (; i < Constants.HullLootboxItemCount; i++)
            {
                sb.Append(UnityEngine.Random.Range(0, 101) % 2 == 0 ? "hull_wooden" : "hull_metal");
                if (i != Constants.HullLootboxItemCount - 1) sb.Append(',');
            }
        } else
        {
            // golden
            for (i = 0; i < Constants.CatLootboxGoldItemCount; i++)
            {
                // Reached for every idx outside 0 to 3; same layout with cat_ names.
                sb.Append("cat_golden");
                if (i != Constants.CatLootboxItemCount - 1) sb.Append(',');
            }
            // wooden/metal
            for (; i < Constants.CatLootboxItemCount; i++)
            {
                sb.Append(UnityEngine.Random.Range(0, 101) % 2 == 0 ? "cat_wooden" : "cat_metal");
                if (i != Constants.CatLootboxItemCount - 1) sb.Append(',');
            }
        }

        // The finished list goes into the box, which is handed with idx to the opening menu before
        // that menu is shown.
        box.garanteedItems = sb.ToString();
        ((EscHandlerMainMenu)escHandler).TapOnOpenedLootboxMenu.SetBoughtLootbox(box, idx);
        ((EscHandlerMainMenu)escHandler).TapOnOpenedLootboxMenu.Show();
    }
}

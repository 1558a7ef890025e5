/*
 * Runs the shipyard screen. It lays out a scrolling row of inventory cards, hulls first and then
 * weapons, and shows the selected card's stats. It also shows the ship built from the selected
 * hull with its installed weapons. Player actions (select, install on a slot, fuse by drag, sell)
 * edit the shared InventoryScript lists, keep the card list and selectedItemIdx in step with them,
 * rebuild or re-index the ship, and save the inventory and money in SecurePlayerPrefs. A drag
 * first calls ItemDragStart, which leaves a fuse preview in shared fields; HoverOverFuzeZone,
 * DruggedItemLeftFuzeZone and Fuse read those fields, and Fuse ends with a coroutine that animates
 * the progress bar. An install tutorial, keyed by a saved item name, pins the scroll to one card
 * and points a hand at a matching slot.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using SPStudios.Tools;
using SmartLocalization;

public class HarborScript : MonoBehaviour
{
    // Card type of a hull; weapon cards pass their data type instead.
    public enum inventoryItemType { Catipult = 5 }

    [SerializeField]
    private EscHandlerMainMenu escHandler;

    /// <summary>
    /// Parent of the pooled ship model spawned by UpdateShip.
    /// </summary>
    [SerializeField]
    private Transform shipsContainer;

    /// <summary>
    /// Cards in display order: one per hull, then one per weapon. A card index below the hull count
    /// addresses hullsList, and a higher one addresses weaponList at the index minus the hull
    /// count; the methods here convert indexes that way.
    /// </summary>
    private List<InventoryUIItem> currentInventoryItems;

    /// <summary>
    /// Card index of the tutorial item found by RebuildInventory; UpdateItemsPositions consumes it
    /// and resets it to -1.
    /// </summary>
    private int itemToInstallIdx = -1;

    /// <summary>
    /// Card index shown in the detail panel, using the hull-then-weapon numbering. It is -1 until
    /// the first UpdateShip sets it.
    /// </summary>
    private int selectedItemIdx = -1;
    [SerializeField]
    private ScrollRect inventoryScroll;
    [SerializeField]
    private RectTransform inventoryScrollContent;
    /// <summary>
    /// Gap added after each card; it counts in scrollWidth and in each card's step during layout.
    /// </summary>
    [SerializeField]
    private float inventoryElementsOffset;

    [SerializeField]
    private RectTransform itemImageContainer;
    [SerializeField]
    private RectTransform itemImageContainerHull;
    [SerializeField]
    private TextMeshProUGUI itemName;
    [SerializeField]
    private TextMeshProUGUI itemStats;

    [SerializeField]
    private Image[] itemTierIcons;
    [SerializeField]
    private Image currentFuzeProgress;
    [SerializeField]
    private Image addFuzeProgress;
    [SerializeField]
    private Sprite tierFilledSprite;
    [SerializeField]
    private Sprite tierEmptySprite;
    [SerializeField]
    private Sprite tierWillBeAddedSprite;

    /// <summary>
    /// Color strings inserted as they are into the stats text by HoverOverFuzeZone before gains and
    /// losses; the normal one follows the hull hp gain.
    /// </summary>
    [SerializeField]
    private string textColorGreenHex;
    [SerializeField]
    private string textColorRedHex;
    [SerializeField]
    private string textColorNormalHex;

    [SerializeField]
    private TextMeshProUGUI totalAirDmg;
    [SerializeField]
    private TextMeshProUGUI totalWaterDmg;
    [SerializeField]
    private TextMeshProUGUI totalSubmarineDmg;

    [SerializeField]
    private TextMeshProUGUI fuseTooltipText;
    [SerializeField]
    private TextMeshProUGUI fusePriceTxt;

    [SerializeField]
    private TextMeshProUGUI sellPriceText;

    [SerializeField]
    private Transform aboveShipUITransform;
    [SerializeField]
    private RectTransform canvasRect;

    /// <summary>
    /// Hand spawned by StartHandTutorDragNDrop; ItemInstalledOnShip finishes it when the tutorial
    /// install happens.
    /// </summary>
    private ConnectTutorialHand itemDragNDropTutorHand;

    /// <summary>
    /// Rect of the tutorial card, set in UpdateItemsPositions and used as the hand's start
    /// position.
    /// </summary>
    private RectTransform itemToInstallRect;

    /// <summary>
    /// Scratch holder for the latest pool spawn.
    /// </summary>
    private GameObject tmpObj;
    /// <summary>
    /// Icon instance in the detail panel for the selected card; InventorySelectionChanged returns
    /// it to the pool before spawning the next.
    /// </summary>
    private GameObject currentSelectedItemIcon;
    private RectTransform tmpRect;
    private Vector2 tmpVector;
    private InventoryUIItem tmpItem;

    /// <summary>
    /// Pooled ship model for the selected hull, plus the hull name it was spawned for; UpdateShip
    /// respawns it only when that name differs.
    /// </summary>
    private PlayerScript onScreenShip;
    private string visibleShipName;

    /// <summary>
    /// Refilled by UpdateShip with each weapon that has a slot.
    /// </summary>
    private List<InventoryScript.InventoryWeaponData> installedItems;
    /// <summary>
    /// tmpHull2 and tmpWeapon2 change meaning during a drag. ItemDragStart stores the predicted
    /// post-fuse state of the selected item in them for HoverOverFuzeZone. Fuse then overwrites
    /// them with the pre-fuse state, which ShowFuseSequence steps up tier by tier. tmpHull and
    /// tmpWeapon are scratch reads of list entries.
    /// </summary>
    private InventoryScript.InventoryHullData tmpHull;
    private InventoryScript.InventoryHullData tmpHull2;
    private InventoryScript.InventoryWeaponData tmpWeapon;
    private InventoryScript.InventoryWeaponData tmpWeapon2;
    /// <summary>
    /// Ship local position saved by MoveOnScreenShipToPos and restored by
    /// ReturnOnScreenShipToDefaultPos.
    /// </summary>
    private Vector3 harborShipLocalPos;

    //////////Fuse tooltip data
    private int draggedFusePoints;
    /// <summary>
    /// Card index of the dragged item, set in ItemDragStart; Fuse removes that item from the
    /// inventory.
    /// </summary>
    private int draggedItemIdx;
    /// <summary>
    /// True when the ItemDragStart preview crosses at least one tier. It switches
    /// HoverOverFuzeZone, Fuse and ShowFuseSequence to their level-up display paths.
    /// </summary>
    private bool willLvlUpOnFuse;

    /// <summary>
    /// True when a weapon is dragged onto a selected weapon; ShowFuseSequence then plays the breed
    /// sound.
    /// </summary>
    private bool isBreed;

    private StringBuilder stringBuilder;
    /// <summary>
    /// Set by Fuse and cleared when ShowFuseSequence or ShowItemLvlUp ends. While it is set,
    /// DruggedItemLeftFuzeZone leaves the panel alone.
    /// </summary>
    public static bool inFuseProcess;

    private float timerToStartMoveFuzeParitcles;

    private float moveFuseParticlesTimer;

    /// <summary>
    /// Realtime wait built in Start from that frame's unscaled delta; the fuse bar animation yields
    /// it once per step.
    /// </summary>
    private WaitForSecondsRealtime waitTime;

    /// <summary>
    /// Scratch reference used while toggling a hull icon's upgrade details.
    /// </summary>
    private static UpgradeDetailScript upgradeDetail;

    /// <summary>
    /// Sum of card widths plus one gap per card. Layout centers the row on it, and the scroll
    /// content is this plus one canvas width.
    /// </summary>
    private float scrollWidth;
    /// <summary>
    /// Set after a level-up fuse so the next OnOpenShipyard rebuilds the cards with their new
    /// tiers.
    /// </summary>
    public static bool shouldRebuildInventory;
    /// <summary>
    /// Becomes true after the first layout, or once a tutorial card is pinned, and nothing here
    /// clears it. The default scroll start is therefore applied once per component.
    /// </summary>
    private bool scrollSetInitPos;
    // Start is called before the first frame update
    void Start()
    {
        waitTime = new WaitForSecondsRealtime(Time.unscaledDeltaTime);
        stringBuilder = new StringBuilder();
        installedItems = new List<InventoryScript.InventoryWeaponData>();

        InventoryUIItem.mainCamera = Camera.main;
        InventoryUIItem.harbor = this;
        InventoryUIItem.inventoryScroll = this.inventoryScroll;
        currentInventoryItems = new List<InventoryUIItem>();

        // UpdateShip runs before the cards are built because it gives selectedItemIdx its starting
        // value from the selected hull.
        UpdateShip();
        RebuildInventory();
    }

    /// <summary>
    /// Rebuilds the ship display and the three damage totals from the inventory. The displayed hull
    /// is the first one flagged selected, or hull 0 if none is, so hullsList must not be empty.
    /// ItemInstalledOnShip, Fuse, SellItemByIdx and ShowItemLvlUp call it after changing the
    /// inventory.
    /// </summary>
    public void UpdateShip()
    {

        InventoryScript.InventoryHullData mostSuitableHull = InventoryScript.hullsInventory.hullsList[0];

        for (int i = 0; i < InventoryScript.hullsInventory.hullsList.Count; i++)
        {
            if (InventoryScript.hullsInventory.hullsList[i].selected)
            {
                mostSuitableHull = InventoryScript.hullsInventory.hullsList[i];
                // Only a call made while selectedItemIdx is still -1 moves the selection to the
                // selected hull's card; later calls keep the player's current card.
                if (selectedItemIdx < 0)
                {
                    selectedItemIdx = i;
                }
                break;
            }
        }
        // With no hull flagged selected, the selection falls back to card 0.
        if (selectedItemIdx < 0)
        {
            selectedItemIdx = 0;
        }

        // A ship spawned for another hull goes back to the pool with its weapons, so the block
        // below spawns the new one.
        if (onScreenShip != null && !mostSuitableHull.name.Equals(visibleShipName))
        {
            onScreenShip.DespawnWeapons(false);
            QuickPool.ObjectsPool.Despawn(onScreenShip.gameObject);
            onScreenShip = null; 
        }

        //////fix slots
        int tmpLvl = 1;
        // The avatar level picks the tier of the base cannon damage below; it stays 1 when no
        // level is saved.
        if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("current_avatar_lvl"))
        {
            tmpLvl = SecPlayerPrefs.SecurePlayerPrefs.GetInt("current_avatar_lvl");
        }


        // Runs on the first call and after a hull change. For the same hull, the existing ship is
        // kept and only reconfigured by SetUpForHarbor at the end.
        if (onScreenShip == null)
        {
            visibleShipName = mostSuitableHull.name;
            onScreenShip = QuickPool.ObjectsPool.Spawn(visibleShipName, Vector3.zero, Quaternion.identity).GetComponent<PlayerScript>();
            onScreenShip.transform.parent = shipsContainer;
            // The ship keeps its spawn point's height and depth but is centered on x. The same
            // vector is reused for the scale, so x and y scale are 1.4 and z scale is the spawn
            // point's z.
            Vector3 tmpPos = onScreenShip.SpawnPoint;
            tmpPos.x = 0;
            onScreenShip.transform.localPosition = tmpPos;
            tmpPos.x = tmpPos.y = 1.4f;
            onScreenShip.transform.localScale = tmpPos;

            // The new hull's slots may reject a weapon's type. The loop unseats the first
            // installed weapon whose slot does not support it and stops there, so at most one
            // weapon is unseated per spawn.
            for (int i = 0; i < InventoryScript.weaponInventory.weaponList.Count; i++)
            {
                if (InventoryScript.weaponInventory.weaponList[i].installedSlotIdx >= 0)
                {
                    if (!onScreenShip.CatSlots[InventoryScript.weaponInventory.weaponList[i].installedSlotIdx].IsWeaponTypeSupported(InventoryScript.weaponsData[InventoryScript.weaponInventory.weaponList[i].name].type))
                    {
                        tmpWeapon = InventoryScript.weaponInventory.weaponList[i];
                        tmpWeapon.installedSlotIdx = -1;
                        InventoryScript.weaponInventory.weaponList[i] = tmpWeapon;
                        break;
                    }
                }
            }

            // Places the UI that sits above the ship 1.75 units above its new position.
            aboveShipUITransform.localPosition = onScreenShip.transform.localPosition + new Vector3(0, 1.75f, 0f);
        }
        installedItems.Clear();
        // Each total starts from the base cannon damage at tier min(level, last tier). For
        // example, with four tiers, level 3 uses tier 3, and level 7 also uses tier 3.
        int submarineDmg = (int)InventoryScript.weaponsData["classic_cannon"].tiers[Mathf.Min(tmpLvl, InventoryScript.weaponsData["classic_cannon"].tiers.Count - 1)].dmg;
        int waterDmg = (int)InventoryScript.weaponsData["classic_cannon"].tiers[Mathf.Min(tmpLvl, InventoryScript.weaponsData["classic_cannon"].tiers.Count - 1)].dmg;
        int airDmg = (int)InventoryScript.weaponsData["classic_cannon"].tiers[Mathf.Min(tmpLvl, InventoryScript.weaponsData["classic_cannon"].tiers.Count - 1)].dmg;
        for (int i = 0; i < InventoryScript.weaponInventory.weaponList.Count; i++)
        {
            if (InventoryScript.weaponInventory.weaponList[i].installedSlotIdx >= 0)
            {
                installedItems.Add(InventoryScript.weaponInventory.weaponList[i]);
                int type = InventoryScript.weaponsData[InventoryScript.weaponInventory.weaponList[i].name].type;
                // The weapon type picks the total: 0 adds to submarine, 1 to water, 2 to air. Each
                // adds (dmg * dmgFromNominal + extraDmg * extraDmgFromNominal) * multishot,
                // truncated. Example: dmg 10, factor 1.2, extraDmg 5, factor 1, multishot 2 gives
                // (12 + 5) * 2 = 34.
                if (type == 0)
                {
                    submarineDmg += (int)(
                    (InventoryScript.weaponsData[InventoryScript.weaponInventory.weaponList[i].name].tiers[InventoryScript.weaponInventory.weaponList[i].currentTier].dmg * InventoryScript.weaponInventory.weaponList[i].dmgFromNominal
                    +
                    InventoryScript.weaponsData[InventoryScript.weaponInventory.weaponList[i].name].tiers[InventoryScript.weaponInventory.weaponList[i].currentTier].extraDmg * InventoryScript.weaponInventory.weaponList[i].extraDmgFromNominal) *
                    InventoryScript.weaponsData[InventoryScript.weaponInventory.weaponList[i].name].multishot);
                }
                else if(type == 1)
                {
                    waterDmg += (int)((InventoryScript.weaponsData[InventoryScript.weaponInventory.weaponList[i].name].tiers[InventoryScript.weaponInventory.weaponList[i].currentTier].dmg * InventoryScript.weaponInventory.weaponList[i].dmgFromNominal
                    +
                    InventoryScript.weaponsData[InventoryScript.weaponInventory.weaponList[i].name].tiers[InventoryScript.weaponInventory.weaponList[i].currentTier].extraDmg * InventoryScript.weaponInventory.weaponList[i].extraDmgFromNominal) * 
                    InventoryScript.weaponsData[InventoryScript.weaponInventory.weaponList[i].name].multishot);
                }
                else if(type == 2)
                {
                    airDmg += (int)((InventoryScript.weaponsData[InventoryScript.weaponInventory.weaponList[i].name].tiers[InventoryScript.weaponInventory.weaponList[i].currentTier].dmg * InventoryScript.weaponInventory.weaponList[i].dmgFromNominal
                    +
                    InventoryScript.weaponsData[InventoryScript.weaponInventory.weaponList[i].name].tiers[InventoryScript.weaponInventory.weaponList[i].currentTier].extraDmg * InventoryScript.weaponInventory.weaponList[i].extraDmgFromNominal) * 
                    InventoryScript.weaponsData[InventoryScript.weaponInventory.weaponList[i].name].multishot);
                }
                else
                {
                    // Any other type adds dmg * dmgFromNominal * multishot to all three totals,
                    // without the extra damage term.
                    submarineDmg += (int)((InventoryScript.weaponsData[InventoryScript.weaponInventory.weaponList[i].name].tiers[InventoryScript.weaponInventory.weaponList[i].currentTier].dmg * InventoryScript.weaponInventory.weaponList[i].dmgFromNominal) * InventoryScript.weaponsData[InventoryScript.weaponInventory.weaponList[i].name].multishot);
                    waterDmg += (int)((InventoryScript.weaponsData[InventoryScript.weaponInventory.weaponList[i].name].tiers[InventoryScript.weaponInventory.weaponList[i].currentTier].dmg * InventoryScript.weaponInventory.weaponList[i].dmgFromNominal) * InventoryScript.weaponsData[InventoryScript.weaponInventory.weaponList[i].name].multishot);
                    airDmg += (int)((InventoryScript.weaponsData[InventoryScript.weaponInventory.weaponList[i].name].tiers[InventoryScript.weaponInventory.weaponList[i].currentTier].dmg * InventoryScript.weaponInventory.weaponList[i].dmgFromNominal) * InventoryScript.weaponsData[InventoryScript.weaponInventory.weaponList[i].name].multishot);
                }
            }
        }
        totalSubmarineDmg.text = $"{submarineDmg}";
        totalWaterDmg.text = $"{waterDmg}";
        totalAirDmg.text = $"{airDmg}";

        // The setup given to the ship carries the hull's name, tier, active slots and hp factor,
        // the avatar level, and per slot the installed weapon's name, tier and stat factors.
        BackendCommunicationHandler.ShipSetupData tmpShipSetup = BackendCommunicationHandler.ShipSetupData.DefaultValue();
        tmpShipSetup.ShipName = mostSuitableHull.name;
        tmpShipSetup.ShipTier = mostSuitableHull.currentTier;
        tmpShipSetup.ShipActiveSlots = mostSuitableHull.activeSlots;
        tmpShipSetup.ShipHpFromNominal = mostSuitableHull.hpFromNominal;

        if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("current_avatar_lvl"))
        {
            tmpLvl = SecPlayerPrefs.SecurePlayerPrefs.GetInt("current_avatar_lvl");
        }
        tmpShipSetup.Lvl = tmpLvl;
        // Slot index maps to the weapon's index in weaponList, as UpdateWeaponIndexesOnShip
        // re-sends it. Four entries match the slots SetUpForHarbor expects.
        int[] installedInventoryItemsIdx = new int[4];
        for (int i = 0; i < InventoryScript.weaponInventory.weaponList.Count; i++)
        {
            if (InventoryScript.weaponInventory.weaponList[i].installedSlotIdx >= 0)
            {
                tmpShipSetup.InstalledItemNames[InventoryScript.weaponInventory.weaponList[i].installedSlotIdx] = InventoryScript.weaponInventory.weaponList[i].name;
                tmpShipSetup.InstalledItemTiers[InventoryScript.weaponInventory.weaponList[i].installedSlotIdx] = InventoryScript.weaponInventory.weaponList[i].currentTier;
                tmpShipSetup.ItemsDmg[InventoryScript.weaponInventory.weaponList[i].installedSlotIdx] = InventoryScript.weaponInventory.weaponList[i].dmgFromNominal;
                tmpShipSetup.ItemsExtraDmg[InventoryScript.weaponInventory.weaponList[i].installedSlotIdx] = InventoryScript.weaponInventory.weaponList[i].extraDmgFromNominal;
                tmpShipSetup.ItemsCritChance[InventoryScript.weaponInventory.weaponList[i].installedSlotIdx] = InventoryScript.weaponInventory.weaponList[i].critChanceFromNominal;
                tmpShipSetup.ItemsReload[InventoryScript.weaponInventory.weaponList[i].installedSlotIdx] = InventoryScript.weaponInventory.weaponList[i].realodFromNominal;
                installedInventoryItemsIdx[InventoryScript.weaponInventory.weaponList[i].installedSlotIdx] = i;
            }
            
        }
        onScreenShip.SetUpForHarbor(tmpShipSetup, installedInventoryItemsIdx, false);
    }

    /// <summary>
    /// Weapon list indexes shift when an earlier entry is removed. This re-sends each installed
    /// weapon's current list index to its slot on the ship without respawning anything. Fuse and
    /// SellItemByIdx call it after removing entries.
    /// </summary>
    private void UpdateWeaponIndexesOnShip()
    {
        for (int i = 0; i < InventoryScript.weaponInventory.weaponList.Count; i++)
        {
            if (InventoryScript.weaponInventory.weaponList[i].installedSlotIdx >= 0)
            {
                onScreenShip.UpdateSlotInventoryIdx(InventoryScript.weaponInventory.weaponList[i].installedSlotIdx, i);
            }
        }
    }

    /// <summary>
    /// Returns the ship and its weapons to the pool; with onScreenShip null, the next UpdateShip
    /// spawns a fresh one.
    /// </summary>
    public void DespawnCurrentShip()
    {
        if (onScreenShip != null)
        {
            onScreenShip.DespawnWeapons(false);
            QuickPool.ObjectsPool.Despawn(onScreenShip.gameObject);
            onScreenShip = null; 
        }
    }

    /// <summary>
    /// Runs through Invoke half a second after OnOpenShipyard during the install tutorial. It needs
    /// itemToInstallRect from UpdateItemsPositions as the hand's start, and the saved tutorial item
    /// name to choose a slot type.
    /// </summary>
    private void StartHandTutorDragNDrop()
    {
        bool pointedSlotExist = false;
        Vector3 pointedSlotPos = shipsContainer.transform.position;
        // Picks the first active slot that supports the tutorial weapon's type.
        for (int i = 0; i < onScreenShip.CatSlots.Length; i++)
        {
            if (onScreenShip.CatSlots[i].isActiveAndEnabled)
            {
                if (onScreenShip.CatSlots[i].IsWeaponTypeSupported(InventoryScript.weaponsData[SecPlayerPrefs.SecurePlayerPrefs.GetString("show_item_install_tutor")].type))
                {
                    pointedSlotExist = true;
                    pointedSlotPos = onScreenShip.CatSlots[i].transform.position;
                    break;
                }
            }
        }

        // If no slot qualifies, or the hand cannot be spawned, the tutorial ends at once. The top
        // panel buttons and scrolling come back, the saved key is deleted and the tutorial flag is
        // cleared, the same reset ItemInstalledOnShip does after a tutorial install.
        if (pointedSlotExist)
        {
            tmpObj = QuickPool.ObjectsPool.Spawn("ConnectTutorialHand", itemToInstallRect.position, Quaternion.identity);
            if (tmpObj == null)
            {
                escHandler.topPanel.SetAddCurrencyBtnVisiblility(true);
                escHandler.topPanel.SetBackButtonVisiblility(true);
                InventoryUIItem.scrollDisabledForTutor = false;
                inventoryScroll.enabled = true;
                SecPlayerPrefs.SecurePlayerPrefs.DeleteKey("show_item_install_tutor");
                EscHandlerMainMenu.InSetupItemTutorial = false;
            }
            else
            {
                itemDragNDropTutorHand = tmpObj.GetComponent<ConnectTutorialHand>();
                itemDragNDropTutorHand.SetHandAnimation(pointedSlotPos);
            }
        }
        else
        {
            escHandler.topPanel.SetAddCurrencyBtnVisiblility(true);
            escHandler.topPanel.SetBackButtonVisiblility(true);
            InventoryUIItem.scrollDisabledForTutor = false;
            inventoryScroll.enabled = true;
            SecPlayerPrefs.SecurePlayerPrefs.DeleteKey("show_item_install_tutor");
            EscHandlerMainMenu.InSetupItemTutorial = false;
        }
    }

    /// <summary>
    /// Called when the shipyard opens. The tutorial always forces a rebuild, because
    /// RebuildInventory finds the tutorial card and UpdateItemsPositions pins the scroll to it. The
    /// current card is then reselected to refresh the detail panel.
    /// </summary>
    public void OnOpenShipyard()
    {
        if (shouldRebuildInventory || EscHandlerMainMenu.InSetupItemTutorial)
        {
            shouldRebuildInventory = false;
            RebuildInventory();
        }

        InventorySelectionChanged(selectedItemIdx);

        if (EscHandlerMainMenu.InSetupItemTutorial)
        {
            Invoke("StartHandTutorDragNDrop", 0.5f);
        }
    }

    /// <summary>
    /// Returns every card to the pool and spawns one new card per hull and per weapon, in that
    /// order. When the pool gives nothing, that entry gets no card.
    /// </summary>
    public void RebuildInventory()
    {
        for (int i = 0; i < currentInventoryItems.Count; i++)
        {
            currentInventoryItems[i].Despawn();
        }
        currentInventoryItems.Clear();

        // During the tutorial, the saved item name is matched against weapon names to find the
        // card to pin.
        string searchedItemName = string.Empty;
        if (EscHandlerMainMenu.InSetupItemTutorial)
        {
            searchedItemName = SecPlayerPrefs.SecurePlayerPrefs.GetString("show_item_install_tutor");
        }

        scrollWidth = 0f;
        for (int i = 0; i < InventoryScript.hullsInventory.hullsList.Count; i++)
        {
            tmpObj = null;
            tmpObj = QuickPool.ObjectsPool.Spawn("InventoryItem", Vector3.zero, Quaternion.identity);
            if (tmpObj == null)
            {
                continue;
            }
            tmpItem = tmpObj.GetComponent<InventoryUIItem>();
            // Hull cards pass the fixed Catipult type, false and their active slots; weapon cards
            // pass their data type, true and null.
            tmpItem.Setup(
                InventoryScript.hullsInventory.hullsList[i].name,
                (int)inventoryItemType.Catipult,
                InventoryScript.hullsInventory.hullsList[i].currentTier,
                false,
                InventoryScript.hullsInventory.hullsList[i].activeSlots,
                InventoryScript.hullsInventory.hullsList[i].isNew,
                inventoryScrollContent);

            // Each card adds its width and one gap; UpdateItemsPositions uses the sum to center
            // the row.
            scrollWidth += tmpItem.Width + inventoryElementsOffset;
            currentInventoryItems.Add(tmpItem);
        }
        for (int i = 0; i < InventoryScript.weaponInventory.weaponList.Count; i++)
        {
            tmpObj = null;
            tmpObj = QuickPool.ObjectsPool.Spawn("InventoryItem", Vector3.zero, Quaternion.identity);
            if (tmpObj == null)
            {
                continue;
            }

            tmpItem = tmpObj.GetComponent<InventoryUIItem>();
            tmpItem.Setup(
                InventoryScript.weaponInventory.weaponList[i].name,
                InventoryScript.weaponsData[InventoryScript.weaponInventory.weaponList[i].name].type,
                InventoryScript.weaponInventory.weaponList[i].currentTier,
                true,
                null,
                InventoryScript.weaponInventory.weaponList[i].isNew,
                inventoryScrollContent);

            scrollWidth += tmpItem.Width + inventoryElementsOffset;
            currentInventoryItems.Add(tmpItem);

            // A later weapon with the same name replaces an earlier match, so the last matching
            // card is the one pinned.
            if (EscHandlerMainMenu.InSetupItemTutorial)
            {
                if (InventoryScript.weaponInventory.weaponList[i].name.Equals(searchedItemName))
                {
                    itemToInstallIdx = currentInventoryItems.Count - 1;
                }
            }
        }

        UpdateItemsPositions();
    }

    /// <summary>
    /// Lays the cards in one row centered on the content's origin and sets the content width. It
    /// then sets the scroll start: on the tutorial card when there is one, otherwise once at one
    /// canvas width.
    /// </summary>
    private void UpdateItemsPositions()
    {
        // The content is the row width plus one canvas width.
        tmpVector = inventoryScrollContent.sizeDelta;
        tmpVector.x = scrollWidth + canvasRect.rect.width;
        inventoryScrollContent.sizeDelta = tmpVector;

        tmpVector = Vector2.zero;
        // x walks from the row's left edge: each card goes to its center, then x moves past its
        // other half and the gap. Example: two 100-wide cards with gap 10 give scrollWidth 220, so
        // x starts at -110, card 0 sits at -60 and card 1 at 50.
        tmpVector.x = -0.5f * scrollWidth;
        for (int i = 0; i < currentInventoryItems.Count; i++)
        {
            tmpVector.x += currentInventoryItems[i].Width * 0.5f;
            // The tutorial card turns off scrolling and moves the content by minus the card's
            // center, so the card sits at x 0 of the content's parent. Clearing itemToInstallIdx
            // keeps a later layout from pinning again.
            if (i == itemToInstallIdx)
            {
                InventoryUIItem.scrollDisabledForTutor = true;
                inventoryScroll.enabled = false;

                Vector3 tmpPos = inventoryScrollContent.localPosition;
                tmpPos.x = -tmpVector.x;
                inventoryScrollContent.localPosition = tmpPos;

                itemToInstallRect = currentInventoryItems[i].mRect;

                itemToInstallIdx = -1;
                scrollSetInitPos = true;
            }
            currentInventoryItems[i].mRect.anchoredPosition = tmpVector;
            // Each card is given its current index in the list.
            currentInventoryItems[i].SetIdxInInventory(i);
            tmpVector.x += currentInventoryItems[i].Width * 0.5f + inventoryElementsOffset;
        }
        

        // Without a pinned card, the first layout starts the content one canvas width to the
        // right; later rebuilds keep the player's scroll position.
        if (!scrollSetInitPos)
        {
            tmpVector = inventoryScrollContent.localPosition;
            tmpVector.x = canvasRect.rect.width;
            inventoryScrollContent.localPosition = tmpVector;
            scrollSetInitPos = true;
        }
    }

    /// <summary>
    /// Removes a card with a 0.15 s tween instead of a full relayout. Cards before it move right
    /// and cards after it move left by half its width and spacing, and the later cards get their
    /// index lowered by one. It must run after the inventory list entry is already removed.
    /// </summary>
    private void ImplodeSpaceForWastedItem(int itemIdx)
    {
        // The row shrinks by the card's width plus gap, and since it stays centered, each side
        // moves in by half. Example: a 100-wide card with gap 10 moves earlier cards right by 55
        // and later ones left by 55.
        float HalfItemWidth = (currentInventoryItems[itemIdx].Width + inventoryElementsOffset) * 0.5f;
        scrollWidth -= currentInventoryItems[itemIdx].Width + inventoryElementsOffset;
        // The card goes back to the pool but stays in the list until after the loop, so the
        // indexes compared below still follow the old order.
        currentInventoryItems[itemIdx].Despawn();
        for (int i = 0; i < currentInventoryItems.Count; i++)
        {
            if(i == itemIdx)
            {
                continue;
            }

            // Each tween captures its own rect. The Vector2 target is passed by value when
            // DOTween.To is called, so reusing tmpVector for the next card does not change it.
            // SetUpdate(true) runs the tween on unscaled time.
            RectTransform rect = currentInventoryItems[i].mRect;
            tmpVector = currentInventoryItems[i].mRect.anchoredPosition;
            if (i < itemIdx)
            {
                tmpVector.x += HalfItemWidth;
            }
            else
            {
                tmpVector.x -= HalfItemWidth;
                currentInventoryItems[i].SetIdxInInventory(i - 1);
            }
            DOTween.To(
                () => { return rect.anchoredPosition; },
                x => { rect.anchoredPosition = x; },
                tmpVector, 0.15f).SetEase(Ease.InOutQuad).SetUpdate(true).Play();
        }

        currentInventoryItems.RemoveAt(itemIdx);
        tmpVector = inventoryScrollContent.sizeDelta;
        tmpVector.x = scrollWidth + canvasRect.rect.width;
        inventoryScrollContent.sizeDelta = tmpVector;
    }

    /// <summary>
    /// Moves the highlight from the old card to newIdx and rebuilds the detail panel: name, stats,
    /// tier icons, fuse bar and a pooled icon. newIdx uses the hull-then-weapon numbering and must
    /// lie within currentInventoryItems.
    /// </summary>
    public void InventorySelectionChanged(int newIdx)
    {
        if(selectedItemIdx >= 0)
        {
            currentInventoryItems[selectedItemIdx].SetSelected(false);
        }
        selectedItemIdx = newIdx;
        currentInventoryItems[selectedItemIdx].SetSelected(true);
        int itemIdx = selectedItemIdx;

        // The previous icon is detached from the panel before it returns to the pool.
        if (currentSelectedItemIcon != null)
        {
            tmpRect = currentSelectedItemIcon.GetComponent<RectTransform>();
            tmpRect.SetParent(null);
            QuickPool.ObjectsPool.Despawn(currentSelectedItemIcon);
            currentSelectedItemIcon = null;
        }


        if (itemIdx <= InventoryScript.hullsInventory.hullsList.Count - 1)
        {
            itemName.text = LanguageManager.Instance.GetTextValue("item_" + InventoryScript.hullsInventory.hullsList[itemIdx].name);

            // The hull icon prefab is named after the hull. If it cannot be spawned, the method
            // stops here with the name updated but the old stats, tier icons and bar left in
            // place.
            currentSelectedItemIcon = QuickPool.ObjectsPool.Spawn(InventoryScript.hullsInventory.hullsList[itemIdx].name + "_ui", Vector3.zero, Quaternion.identity);
            if(currentSelectedItemIcon == null)
            {
                return;
            }

            InventoryHullIcon hullIcon = currentSelectedItemIcon.GetComponent<InventoryHullIcon>();
            int totalActiveSlots = 0;
            // Slot markers follow activeSlots entry by entry, so activeSlots needs at least as
            // many entries as CatSlots; the count feeds the stats line.
            for (int i = 0; i < hullIcon.CatSlots.Length; i++)
            {
                hullIcon.CatSlots[i].SetActive(InventoryScript.hullsInventory.hullsList[itemIdx].activeSlots[i]);
                if(InventoryScript.hullsInventory.hullsList[itemIdx].activeSlots[i]) { totalActiveSlots++; }
            }

            // Each upgrade detail shows once the hull's tier reaches its EneabledAtTier.
            for (int i = 0; i < hullIcon.bodyUpgradeDetails.Length; i++)
            {
                upgradeDetail = hullIcon.bodyUpgradeDetails[i];
                upgradeDetail.gameObject.SetActive(InventoryScript.hullsInventory.hullsList[itemIdx].currentTier >= upgradeDetail.EneabledAtTier);
            }

            // Stats line: hp of the current tier times hpFromNominal, truncated, then the active
            // slot count.
            itemStats.text = $"<sprite=\"button_icons\" index=6>{(int)(InventoryScript.hullsData[InventoryScript.hullsInventory.hullsList[itemIdx].name].tiers[InventoryScript.hullsInventory.hullsList[itemIdx].currentTier].hp * InventoryScript.hullsInventory.hullsList[itemIdx].hpFromNominal)} <sprite=\"button_icons\" index=7>{totalActiveSlots}";
            // Icon i is filled when the tier is above i, so tier 2 fills icons 0 and 1.
            for (int i = 0; i < itemTierIcons.Length; i++)
            {
                itemTierIcons[i].sprite = (InventoryScript.hullsInventory.hullsList[itemIdx].currentTier > i) ? tierFilledSprite : tierEmptySprite;
            }


            // An item at its last tier shows a full bar. Otherwise the bar shows held points over
            // the cost of the next tier; for example, 30 of 120 gives 0.25.
            if (InventoryScript.hullsInventory.hullsList[itemIdx].currentTier == InventoryScript.hullsData[InventoryScript.hullsInventory.hullsList[itemIdx].name].tiers.Count - 1)
            {
                currentFuzeProgress.fillAmount = 1f;
            }
            else
            {
                currentFuzeProgress.fillAmount = (float)InventoryScript.hullsInventory.hullsList[itemIdx].fuzePoints / (float)Constants.fuzePontsForLvlUp[InventoryScript.hullsInventory.hullsList[itemIdx].currentTier];
            }

            tmpRect = currentSelectedItemIcon.GetComponent<RectTransform>();
            tmpRect.SetParent(itemImageContainerHull);
            tmpRect.localPosition = Vector3.zero;
            tmpRect.localScale = Vector3.one;
        }
        else
        {
            // Converts the card index to a weaponList index.
            itemIdx -= InventoryScript.hullsInventory.hullsList.Count;
            itemName.text = LanguageManager.Instance.GetTextValue("item_" + InventoryScript.weaponInventory.weaponList[itemIdx].name);
            // Weapon stats start with sprite 8 + type. Damage is (dmg * dmgFromNominal + extraDmg
            // * extraDmgFromNominal), truncated and then multiplied by multishot. Reload and crit
            // chance are each times their own factor, shown with two decimals.
            itemStats.text = $"<sprite=\"button_icons\" index={8 + InventoryScript.weaponsData[InventoryScript.weaponInventory.weaponList[itemIdx].name].type}>{(int)(InventoryScript.weaponsData[InventoryScript.weaponInventory.weaponList[itemIdx].name].tiers[InventoryScript.weaponInventory.weaponList[itemIdx].currentTier].dmg * InventoryScript.weaponInventory.weaponList[itemIdx].dmgFromNominal + InventoryScript.weaponsData[InventoryScript.weaponInventory.weaponList[itemIdx].name].tiers[InventoryScript.weaponInventory.weaponList[itemIdx].currentTier].extraDmg * InventoryScript.weaponInventory.weaponList[itemIdx].extraDmgFromNominal) * InventoryScript.weaponsData[InventoryScript.weaponInventory.weaponList[itemIdx].name].multishot} <sprite=\"button_icons\" index=12>{(InventoryScript.weaponsData[InventoryScript.weaponInventory.weaponList[itemIdx].name].tiers[InventoryScript.weaponInventory.weaponList[itemIdx].currentTier].reload * InventoryScript.weaponInventory.weaponList[itemIdx].realodFromNominal).ToString("F2")} SEC <sprite=\"button_icons\" index=13>{(InventoryScript.weaponsData[InventoryScript.weaponInventory.weaponList[itemIdx].name].tiers[InventoryScript.weaponInventory.weaponList[itemIdx].currentTier].critChance * InventoryScript.weaponInventory.weaponList[itemIdx].critChanceFromNominal).ToString("F2")}%";
            for (int i = 0; i < itemTierIcons.Length; i++)
            {
                itemTierIcons[i].sprite = (InventoryScript.weaponInventory.weaponList[itemIdx].currentTier > i) ? tierFilledSprite : tierEmptySprite;
            }

            if (InventoryScript.weaponInventory.weaponList[itemIdx].currentTier == InventoryScript.weaponsData[InventoryScript.weaponInventory.weaponList[itemIdx].name].tiers.Count - 1)
            {
                currentFuzeProgress.fillAmount = 1f;
            }
            else
            {
                currentFuzeProgress.fillAmount = (float)InventoryScript.weaponInventory.weaponList[itemIdx].fuzePoints / (float)Constants.fuzePontsForLvlUp[InventoryScript.weaponInventory.weaponList[itemIdx].currentTier];
            }

            // Weapon icons exist per tier, named after the weapon plus _ui_level and the tier.
            // Unlike the hull branch, stats and bar are already updated when this spawn fails.
            currentSelectedItemIcon = QuickPool.ObjectsPool.Spawn(InventoryScript.weaponInventory.weaponList[itemIdx].name + "_ui_level" + InventoryScript.weaponInventory.weaponList[itemIdx].currentTier, Vector3.zero, Quaternion.identity);
            if (currentSelectedItemIcon == null)
            {
                return;
            }

            tmpRect = currentSelectedItemIcon.GetComponent<RectTransform>();
            tmpRect.SetParent(itemImageContainer);
            tmpRect.localPosition = Vector3.zero;
            tmpRect.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Applies a drop of card itemIdx onto slot slotIdx. A hull card becomes the selected hull, and
    /// slotIdx is not used for it. A weapon card takes the slot from whatever weapon held it.
    /// Either way the ship is rebuilt and the inventory saved.
    /// </summary>
    public void ItemInstalledOnShip(int itemIdx, int slotIdx)
    {
        if (itemIdx <= InventoryScript.hullsInventory.hullsList.Count - 1)
        {
            // Clears the first hull flagged selected, then flags the dropped one, writing each
            // changed entry back into the list.
            for (int i = 0; i < InventoryScript.hullsInventory.hullsList.Count; i++)
            {
                if (InventoryScript.hullsInventory.hullsList[i].selected)
                {
                    tmpHull = InventoryScript.hullsInventory.hullsList[i];
                    tmpHull.selected = false;
                    InventoryScript.hullsInventory.hullsList[i] = tmpHull;
                    break;
                }
            }

            tmpHull = InventoryScript.hullsInventory.hullsList[itemIdx];
            tmpHull.selected = true;
            InventoryScript.hullsInventory.hullsList[itemIdx] = tmpHull;
        }
        else
        {
            itemIdx -= InventoryScript.hullsInventory.hullsList.Count;
            // An install during the tutorial completes it. This needs the hand spawned by
            // StartHandTutorDragNDrop, and it starts the shipyard's exit tutorial.
            if (EscHandlerMainMenu.InSetupItemTutorial)
            {
                itemDragNDropTutorHand.TutorialFinished();
                escHandler.topPanel.SetAddCurrencyBtnVisiblility(true);
                escHandler.topPanel.SetBackButtonVisiblility(true);
                InventoryUIItem.scrollDisabledForTutor = false;
                inventoryScroll.enabled = true;
                SecPlayerPrefs.SecurePlayerPrefs.DeleteKey("show_item_install_tutor");
                EscHandlerMainMenu.InSetupItemTutorial = false;
                escHandler.ShipyardUI.StartExitFromShipyardTutor();
            }
            
            // Any weapon already in the slot goes back to the inventory. If the dropped weapon sat
            // in another slot, the assignment below moves it and leaves that slot empty.
            for (int i = 0; i < InventoryScript.weaponInventory.weaponList.Count; i++)
            {
                if (InventoryScript.weaponInventory.weaponList[i].installedSlotIdx == slotIdx)
                {
                    tmpWeapon = InventoryScript.weaponInventory.weaponList[i];
                    tmpWeapon.installedSlotIdx = -1;
                    InventoryScript.weaponInventory.weaponList[i] = tmpWeapon;
                    break;
                }
            }
            tmpWeapon = InventoryScript.weaponInventory.weaponList[itemIdx];
            tmpWeapon.installedSlotIdx = slotIdx;
            InventoryScript.weaponInventory.weaponList[itemIdx] = tmpWeapon;
        }
        // UpdateShip reapplies slots and totals before the save, so the stored inventory matches
        // the new setup.
        Singletons.Get<SfxManager>().PlayItemInstallSound();
        UpdateShip();
        InventoryScript.SaveInventory();
    }

    /// <summary>
    /// Fuses the dragged item (draggedItemIdx) into the selected one. It charges draggedFusePoints *
    /// FusePointsToUpgradePriceMult, applies the tier gains, removes the dragged item, saves and
    /// starts the fill animation. It relies on the preview state from ItemDragStart.
    /// </summary>
    public void Fuse(Vector3 draggedItemPos)
    {

        int tmpMoney = 0;
        if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("money"))
        {
            tmpMoney = (int)SecPlayerPrefs.SecurePlayerPrefs.GetFloat("money");
        }
        // The price is draggedFusePoints times FusePointsToUpgradePriceMult, truncated; money is
        // stored as a float and truncated when read. Example: 75 points at a multiplier of 2 costs
        // 150.
        if (tmpMoney < (int)(draggedFusePoints * Constants.FusePointsToUpgradePriceMult))
        {
            // The message names the selected item, the one being upgraded.
            if (selectedItemIdx <= InventoryScript.hullsInventory.hullsList.Count - 1)
            {
                escHandler.NotEnoughCurrency.Show($"fuse_item {InventoryScript.hullsInventory.hullsList[selectedItemIdx].name}", false);
            }
            else
            {
                escHandler.NotEnoughCurrency.Show($"fuse_item {InventoryScript.weaponInventory.weaponList[selectedItemIdx - InventoryScript.hullsInventory.hullsList.Count].name}", false);

            }
            return;
        }
        // From here until the animation clears the flag, DruggedItemLeftFuzeZone leaves the panel
        // alone.
        inFuseProcess = true;

        string preFuseStats = string.Empty;
        
        if (selectedItemIdx <= InventoryScript.hullsInventory.hullsList.Count - 1)
        {
            // tmpHull2 keeps the item as it was before the points were added; the tier icons and
            // the animation start from it.
            tmpHull = InventoryScript.hullsInventory.hullsList[selectedItemIdx];
            tmpHull2 = tmpHull;

            tmpHull.fuzePoints += draggedFusePoints;
            int totalActiveSlots = 0;
            for (int i = 0; i < tmpHull.activeSlots.Length; i++)
            {
                if (tmpHull.activeSlots[i]) { totalActiveSlots++; }
            }
            // Stats text for the pre-fuse tier. It is put back on screen after the save so the
            // animation can show the level up.
            preFuseStats = $"<sprite=\"button_icons\" index=6>{(int)(InventoryScript.hullsData[tmpHull.name].tiers[tmpHull.currentTier].hp * tmpHull.hpFromNominal)} <sprite=\"button_icons\" index=7>{totalActiveSlots}";

            // Spends points tier by tier while enough remain and the item is below its last tier.
            // Example: tier 0 with 30 points gains 200, with costs 100 then 150. 230 pays for tier
            // 1 and leaves 130, short of 150. At the last tier, points keep piling up.
            while (tmpHull.fuzePoints >= Constants.fuzePontsForLvlUp[tmpHull.currentTier] && tmpHull.currentTier < InventoryScript.hullsData[tmpHull.name].tiers.Count - 1)
            {
                tmpHull.fuzePoints -= Constants.fuzePontsForLvlUp[tmpHull.currentTier];
                tmpHull.currentTier++;
            }
            InventoryScript.hullsInventory.hullsList[selectedItemIdx] = tmpHull;

            // On a level up, a preview entry comparing the new and old item is queued;
            // ShowItemLvlUp opens the menu later.
            if (willLvlUpOnFuse)
            {
                GameObject tmpDropItemPreview = QuickPool.ObjectsPool.Spawn("DropPreviewItem", Vector3.zero, Quaternion.identity);
                    DropPreviewItem dropPreviewItem = tmpDropItemPreview.GetComponent<DropPreviewItem>();
                dropPreviewItem.UpdateView(tmpHull, tmpHull2);
                escHandler.DropPreviewMenu.AddItem(dropPreviewItem);
            }
        }
        else
        {
            tmpWeapon = InventoryScript.weaponInventory.weaponList[selectedItemIdx - InventoryScript.hullsInventory.hullsList.Count];
            tmpWeapon2 = tmpWeapon;

            tmpWeapon.fuzePoints += draggedFusePoints;
            preFuseStats = $"<sprite=\"button_icons\" index={8 + InventoryScript.weaponsData[tmpWeapon.name].type}>{(int)(InventoryScript.weaponsData[tmpWeapon.name].tiers[tmpWeapon.currentTier].dmg * tmpWeapon.dmgFromNominal + InventoryScript.weaponsData[tmpWeapon.name].tiers[tmpWeapon.currentTier].extraDmg * tmpWeapon.extraDmgFromNominal) * InventoryScript.weaponsData[tmpWeapon.name].multishot} <sprite=\"button_icons\" index=12>{(InventoryScript.weaponsData[tmpWeapon.name].tiers[tmpWeapon.currentTier].reload * tmpWeapon.realodFromNominal).ToString("F2")} SEC <sprite=\"button_icons\" index=13>{(InventoryScript.weaponsData[tmpWeapon.name].tiers[tmpWeapon.currentTier].critChance * tmpWeapon.critChanceFromNominal).ToString("F2")}%";

            while (tmpWeapon.fuzePoints >= Constants.fuzePontsForLvlUp[tmpWeapon.currentTier] && tmpWeapon.currentTier < InventoryScript.weaponsData[tmpWeapon.name].tiers.Count - 1)
            {
                tmpWeapon.fuzePoints -= Constants.fuzePontsForLvlUp[tmpWeapon.currentTier];
                tmpWeapon.currentTier++;
            }
            InventoryScript.weaponInventory.weaponList[selectedItemIdx - InventoryScript.hullsInventory.hullsList.Count] = tmpWeapon;

            if (willLvlUpOnFuse)
            {
                GameObject tmpDropItemPreview = QuickPool.ObjectsPool.Spawn("DropPreviewItem", Vector3.zero, Quaternion.identity);
                DropPreviewItem tmpDrop = tmpDropItemPreview.GetComponent<DropPreviewItem>();
                tmpDrop.UpdateView(tmpWeapon, tmpWeapon2);
                escHandler.DropPreviewMenu.AddItem(tmpDrop);
            }
        }


        // The dragged item leaves the inventory. Its analytics calls read the entry, so they run
        // before RemoveAt.
        if (draggedItemIdx <= InventoryScript.hullsInventory.hullsList.Count - 1)
        {
            tmpHull = InventoryScript.hullsInventory.hullsList[draggedItemIdx];

            AnalyticsEventsHandler.TrackItemWaste(InventoryScript.hullsInventory.hullsList[draggedItemIdx], "Fuse");
            AnalyticsEventsHandler.TrackCurrencySpent("Piastre", (int)(draggedFusePoints * Constants.FusePointsToUpgradePriceMult), "Fuse", InventoryScript.hullsInventory.hullsList[draggedItemIdx].name);

            InventoryScript.hullsInventory.hullsList.RemoveAt(draggedItemIdx);
            // Fusing away the hull on display moves the selection to the first hull left;
            // ItemDragStart refuses hull drags when fewer than two hulls remain.
            if (tmpHull.selected)
            {
                tmpHull = InventoryScript.hullsInventory.hullsList[0];
                tmpHull.selected = true;
                InventoryScript.hullsInventory.hullsList[0] = tmpHull;
                UpdateShip();
            }
        }
        else
        {
            tmpWeapon = InventoryScript.weaponInventory.weaponList[draggedItemIdx - InventoryScript.hullsInventory.hullsList.Count];
            // A dragged weapon that sat in a slot must leave the ship, so UpdateShip runs after
            // the removal.
            bool updateShipLater = tmpWeapon.installedSlotIdx >= 0;

            AnalyticsEventsHandler.TrackItemWaste(InventoryScript.weaponInventory.weaponList[draggedItemIdx - InventoryScript.hullsInventory.hullsList.Count], "Fuse");
            AnalyticsEventsHandler.TrackCurrencySpent("Piastre", (int)(draggedFusePoints * Constants.FusePointsToUpgradePriceMult), "Fuse", InventoryScript.weaponInventory.weaponList[draggedItemIdx - InventoryScript.hullsInventory.hullsList.Count].name);

            InventoryScript.weaponInventory.weaponList.RemoveAt(draggedItemIdx - InventoryScript.hullsInventory.hullsList.Count);
            if (updateShipLater)
            {
                UpdateShip();
            }
        }
        // Removing an earlier card shifts the selected card one place down.
        if (draggedItemIdx < selectedItemIdx)
        {
            selectedItemIdx--;
        }
        // The card removal follows the list removal, as ImplodeSpaceForWastedItem requires, and
        // comes before indexes are re-sent to the ship.
        ImplodeSpaceForWastedItem(draggedItemIdx);
        // Weapon list indexes may have shifted, so the ship slots get their current indexes.
        UpdateWeaponIndexesOnShip();

        // Money is saved back as a float and the top panel is redrawn.
        tmpMoney -= (int)(draggedFusePoints * Constants.FusePointsToUpgradePriceMult);
        SecPlayerPrefs.SecurePlayerPrefs.SetFloat("money", tmpMoney);
        escHandler.topPanel.RefreshCurrency();




        InventoryScript.SaveInventory();
        escHandler.ShipyardUI.SetFuseTooltipVisibility(false);

        // For a level up, the panel is reset to the pre-fuse item. It gets the saved stats text,
        // tier icons from tmpHull2 or tmpWeapon2, and the current bar instead of the preview bar,
        // so ShowFuseSequence can fill it tier by tier.
        if (willLvlUpOnFuse)
        {
            itemStats.text = preFuseStats;
            addFuzeProgress.enabled = false;
            currentFuzeProgress.enabled = true;
            if (selectedItemIdx <= InventoryScript.hullsInventory.hullsList.Count - 1)
            {
                for (int i = 0; i < itemTierIcons.Length; i++)
                {
                    itemTierIcons[i].sprite = (tmpHull2.currentTier > i) ? tierFilledSprite : tierEmptySprite;
                }
            }
            else
            {
                for (int i = 0; i < itemTierIcons.Length; i++)
                {
                    itemTierIcons[i].sprite = tmpWeapon2.currentTier > i ? tierFilledSprite : tierEmptySprite;
                }
            }
        }
        Singletons.Get<SfxManager>().PlayItemDismantleSound();
        // The particle effect flies from the drop point to the hull or weapon icon, whichever
        // panel shows the selected item.
        GameObject tmpEffect = QuickPool.ObjectsPool.Spawn("FuseEffect", draggedItemPos, Quaternion.identity);
        if (tmpEffect != null)
        {
            if (selectedItemIdx <= InventoryScript.hullsInventory.hullsList.Count - 1)
            {
                tmpEffect.GetComponent<FuseParticleEffect>().InitEffect(itemImageContainerHull.position);
            }
            else
            {
                tmpEffect.GetComponent<FuseParticleEffect>().InitEffect(itemImageContainer.position);
            }
        }

        StartCoroutine(ShowFuseSequence());
    }

    /// <summary>
    /// Animates the fuse bar after a 1 s pause, adding draggedFusePoints * unscaledDeltaTime *
    /// fillSpeed each frame. At fillSpeed 1 the whole amount takes about one second.
    /// </summary>
    private IEnumerator ShowFuseSequence()
    {
        // This pause uses scaled time, while each animation step below waits in real time.
        yield return new WaitForSeconds(1f);
        if (isBreed)
        {
            Singletons.Get<SfxManager>().PlayBreedSound();
        }
        Singletons.Get<SfxManager>().SetCounterSoundPlaying(true);
        // fusePointsToAdd counts down to zero; itemFuse holds the displayed points, starting from
        // the pre-fuse value.
        float fusePointsToAdd = draggedFusePoints;
        bool upgradingHull = selectedItemIdx <= InventoryScript.hullsInventory.hullsList.Count - 1;
        float itemFuse = upgradingHull ? tmpHull2.fuzePoints : tmpWeapon2.fuzePoints;
        // fillSpeed halves for each tier gained and doubles when the item ends on exactly 0
        // points. Example: two tiers gained, ending at 0, gives 1 * 0.5 * 0.5 * 2 = 0.5, so the
        // fill takes about two seconds plus 0.4 s per tier.
        float fillSpeed = 1;
        if (upgradingHull)
        {
            tmpHull = InventoryScript.hullsInventory.hullsList[selectedItemIdx];
            for (int i = 0; i < tmpHull.currentTier - tmpHull2.currentTier; i++)
            {
                fillSpeed *= 0.5f;
            }
            if (tmpHull.fuzePoints == 0)
            {
                fillSpeed *= 2f;
            }
        }
        else
        {
            tmpWeapon = InventoryScript.weaponInventory.weaponList[selectedItemIdx - InventoryScript.hullsInventory.hullsList.Count];
            for (int i = 0; i < tmpWeapon.currentTier - tmpWeapon2.currentTier; i++)
            {
                fillSpeed *= 0.5f;
            }
            if (tmpWeapon.fuzePoints == 0)
            {
                fillSpeed *= 2f;
            }
        }
        Debug.Log("fill speed: " + fillSpeed);
        while (fusePointsToAdd > 0)
        {
            // Each step is a share of the whole dragged amount, not of what remains, so the
            // duration depends on fillSpeed rather than on the point count.
            float pointsStep = draggedFusePoints * Time.unscaledDeltaTime * fillSpeed;
            fusePointsToAdd -= pointsStep;
            // On overshoot the last step adds only the remaining part.
            if (fusePointsToAdd < 0)
            {
                pointsStep += fusePointsToAdd;
            }

            itemFuse += pointsStep;
            if (upgradingHull)
            {
                tmpHull2.fuzePoints = (int)itemFuse;
                currentFuzeProgress.fillAmount = (float)tmpHull2.fuzePoints / (float)Constants.fuzePontsForLvlUp[tmpHull2.currentTier];
                // Reaching the tier cost restarts the bar. itemFuse drops by the whole truncated
                // value and keeps only its fraction, the snapshot's tier goes up, the bar blinks
                // and the loop pauses 0.4 s.
                if (tmpHull2.fuzePoints >= Constants.fuzePontsForLvlUp[tmpHull2.currentTier])
                {
                    itemFuse -= (tmpHull2.fuzePoints);
                    tmpHull2.fuzePoints = 0;
                    tmpHull2.currentTier++;
                    escHandler.ShipyardUI.PlayLvlUpProgressBlink();
                    yield return new WaitForSeconds(0.4f);
                }
            }
            else
            {
                tmpWeapon2.fuzePoints = (int)itemFuse;
                currentFuzeProgress.fillAmount = (float)tmpWeapon2.fuzePoints / (float)Constants.fuzePontsForLvlUp[tmpWeapon2.currentTier];
                if (tmpWeapon2.fuzePoints >= Constants.fuzePontsForLvlUp[tmpWeapon2.currentTier])
                {
                    itemFuse -= (tmpWeapon2.fuzePoints);
                    tmpWeapon2.fuzePoints = 0;
                    tmpWeapon2.currentTier++;
                    escHandler.ShipyardUI.PlayLvlUpProgressBlink();
                    yield return new WaitForSeconds(0.4f);
                }
            }
            yield return waitTime;
        }

        // When the fill is done, a level up flags the cards for rebuild and calls ShowItemLvlUp a
        // moment later.
        addFuzeProgress.enabled = false;
        if (willLvlUpOnFuse)
        {
            shouldRebuildInventory = true;
            Invoke("ShowItemLvlUp", 0.1f);
        }

        Singletons.Get<SfxManager>().SetCounterSoundPlaying(false);
        inFuseProcess = false;
    }

    /// <summary>
    /// Finishes a level-up fuse. It refreshes the panel and icon for the new tier, opens the
    /// preview menu filled by Fuse, and rebuilds the ship so an installed item's new tier takes
    /// effect.
    /// </summary>
    private void ShowItemLvlUp()
    {
        Singletons.Get<SfxManager>().PlayItemUpgradeSound();
        InventorySelectionChanged(selectedItemIdx);
        escHandler.DropPreviewMenu.Show(false);
        UpdateShip();
        inFuseProcess = false;
    }

    /// <summary>
    /// Sells card idx: pays the item's worth, removes the item and its card, adjusts the selection
    /// and the ship, then saves money and inventory.
    /// </summary>
    public void SellItemByIdx(int idx)
    {
        int tmpMoney = 0;
        if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("money"))
        {
            tmpMoney = (int)SecPlayerPrefs.SecurePlayerPrefs.GetFloat("money");
        }

        int gainedPiasters = 0;

        if (idx <= InventoryScript.hullsInventory.hullsList.Count - 1)
        {
            if (InventoryScript.hullsInventory.hullsList.Count < 1)
            {
                return;
            }
            // Worth is the held points, plus baseFuzePoint, plus the cost of every tier already
            // passed, times FusePointsToSellPriceMult, truncated. Example: tier 2, costs 100 and
            // 150, 20 points, base 10 gives 280 before the multiplier; at 0.5 the sale pays 140.
            gainedPiasters = InventoryScript.hullsInventory.hullsList[idx].fuzePoints + Constants.baseFuzePoint;
            for (int i = 0; i < InventoryScript.hullsInventory.hullsList[idx].currentTier; i++)
            {
                gainedPiasters += Constants.fuzePontsForLvlUp[i];
            }
            gainedPiasters = (int)(gainedPiasters * Constants.FusePointsToSellPriceMult);

            bool idxIsSelected = InventoryScript.hullsInventory.hullsList[idx].selected;

            AnalyticsEventsHandler.TrackItemWaste(InventoryScript.hullsInventory.hullsList[idx], "Sell");
            AnalyticsEventsHandler.TrackCurrencyReceive("Piastre", gainedPiasters, "Sell", InventoryScript.hullsInventory.hullsList[idx].name);

            InventoryScript.hullsInventory.hullsList.RemoveAt(idx);
            // A sold selected hull hands its selection to the first remaining hull and the ship is
            // rebuilt; otherwise only the slot indexes are re-sent.
            if (idxIsSelected)
            {
                tmpHull = InventoryScript.hullsInventory.hullsList[0];
                tmpHull.selected = true;
                InventoryScript.hullsInventory.hullsList[0] = tmpHull;
                UpdateShip();
            }
            else
            {
                UpdateWeaponIndexesOnShip();
            }
        }
        else
        {
            idx -= InventoryScript.hullsInventory.hullsList.Count;

            gainedPiasters = InventoryScript.weaponInventory.weaponList[idx].fuzePoints + Constants.baseFuzePoint;
            for (int i = 0; i < InventoryScript.weaponInventory.weaponList[idx].currentTier; i++)
            {
                gainedPiasters += Constants.fuzePontsForLvlUp[i];
            }
            gainedPiasters = (int)(gainedPiasters * Constants.FusePointsToSellPriceMult);

            // An installed weapon must leave the ship, so UpdateShip rebuilds it; otherwise only
            // the slot indexes are refreshed after the list shift.
            bool updateShipAfter = InventoryScript.weaponInventory.weaponList[idx].installedSlotIdx >= 0;

            AnalyticsEventsHandler.TrackItemWaste(InventoryScript.weaponInventory.weaponList[idx], "Sell");
            AnalyticsEventsHandler.TrackCurrencyReceive("Piastre", gainedPiasters, "Sell", InventoryScript.weaponInventory.weaponList[idx].name);

            InventoryScript.weaponInventory.weaponList.RemoveAt(idx);
            if (updateShipAfter)
            {
                UpdateShip();
            }
            else
            {
                UpdateWeaponIndexesOnShip();
            }
            // Turns idx back into a card index for the card removal.
            idx += InventoryScript.hullsInventory.hullsList.Count;
        }
        // The card removal runs after the list removal, and the selection below is then checked
        // against the shorter card list.
        ImplodeSpaceForWastedItem(idx);

        // A sold selected card that was the last one leaves the selection on the new last card.
        bool soldSelected = idx == selectedItemIdx;
        if (idx < selectedItemIdx || selectedItemIdx >= currentInventoryItems.Count)
        {
            selectedItemIdx--;
        }
        // The card that takes the sold card's selection is highlighted and shown.
        if (soldSelected)
        {
            InventorySelectionChanged(selectedItemIdx);
        }

        tmpMoney += gainedPiasters;
        SecPlayerPrefs.SecurePlayerPrefs.SetFloat("money", tmpMoney);
        escHandler.topPanel.RefreshCurrency();
        Singletons.Get<SfxManager>().PlayItemSellSound();
        InventoryScript.SaveInventory();

    }

    /// <summary>
    /// Prepares the fuse and sell previews for a drag of card idx onto the selected item. It leaves
    /// its results in shared fields: draggedItemIdx, draggedFusePoints, willLvlUpOnFuse, isBreed,
    /// and the predicted item in tmpHull2 or tmpWeapon2.
    /// </summary>
    public void ItemDragStart(int idx)
    {
        isBreed = willLvlUpOnFuse = false;
        draggedItemIdx = idx;
        //calculate fuzePoints

        int gainedPiasters = 0;

        // The selected item is copied into the prediction field; at its last tier nothing is fused
        // into it.
        bool selectedItemHaveMaxTier = false;
        if (selectedItemIdx <= InventoryScript.hullsInventory.hullsList.Count - 1)
        {
            selectedItemHaveMaxTier = InventoryScript.hullsInventory.hullsList[selectedItemIdx].currentTier == InventoryScript.hullsData[InventoryScript.hullsInventory.hullsList[selectedItemIdx].name].tiers.Count - 1;
            tmpHull2 = InventoryScript.hullsInventory.hullsList[selectedItemIdx];
        }
        else
        {
            selectedItemHaveMaxTier = InventoryScript.weaponInventory.weaponList[selectedItemIdx - InventoryScript.hullsInventory.hullsList.Count].currentTier == InventoryScript.weaponsData[InventoryScript.weaponInventory.weaponList[selectedItemIdx - InventoryScript.hullsInventory.hullsList.Count].name].tiers.Count - 1;
            tmpWeapon2 = InventoryScript.weaponInventory.weaponList[selectedItemIdx - InventoryScript.hullsInventory.hullsList.Count];
        }
        // -1 means no fuse. It stays at -1 for a self-drag, a selected item at its last tier, or a
        // hull drag with fewer than two hulls, and it keeps the fuse tooltip hidden.
        draggedFusePoints = -1;
        if (draggedItemIdx <= InventoryScript.hullsInventory.hullsList.Count - 1)
        {
            tmpHull = InventoryScript.hullsInventory.hullsList[draggedItemIdx];
            // With fewer than two hulls the method returns here, so sellPriceText and the sell
            // zone are not updated or shown.
            if(InventoryScript.hullsInventory.hullsList.Count < 2)
            {
                return;
            }
            // A max-tier selection or a drag of the selected item itself leaves draggedFusePoints at
            // -1.
            if (!selectedItemHaveMaxTier)
            {
                if (draggedItemIdx != selectedItemIdx)
                {
                    // Points the dragged hull would give, then the same tier loop as Fuse run on
                    // the prediction; any crossed tier sets willLvlUpOnFuse.
                    draggedFusePoints = CalcFusePointsFromItem(tmpHull);
                    if (selectedItemIdx <= InventoryScript.hullsInventory.hullsList.Count - 1)
                    {
                        tmpHull2.fuzePoints += draggedFusePoints;
                        while (tmpHull2.fuzePoints >= Constants.fuzePontsForLvlUp[tmpHull2.currentTier] && tmpHull2.currentTier < InventoryScript.hullsData[tmpHull2.name].tiers.Count - 1)
                        {
                            tmpHull2.fuzePoints -= Constants.fuzePontsForLvlUp[tmpHull2.currentTier];
                            tmpHull2.currentTier++;
                            willLvlUpOnFuse = true;
                        }
                    }
                    else
                    {
                        tmpWeapon2.fuzePoints += draggedFusePoints;
                        while (tmpWeapon2.fuzePoints >= Constants.fuzePontsForLvlUp[tmpWeapon2.currentTier] && tmpWeapon2.currentTier < InventoryScript.weaponsData[tmpWeapon2.name].tiers.Count - 1)
                        {
                            tmpWeapon2.fuzePoints -= Constants.fuzePontsForLvlUp[tmpWeapon2.currentTier];
                            tmpWeapon2.currentTier++;
                            willLvlUpOnFuse = true;
                        }
                    }
                    fuseTooltipText.text = LanguageManager.Instance.GetTextValue(willLvlUpOnFuse ? "lvl_up" : "fuse");
                }
                
            }

            // The shown sell price uses the same formula as SellItemByIdx.
            gainedPiasters = tmpHull.fuzePoints + Constants.baseFuzePoint;

            for (int i = 0; i < tmpHull.currentTier; i++)
            {
                gainedPiasters += Constants.fuzePontsForLvlUp[i];
            }
            gainedPiasters = (int)(gainedPiasters * Constants.FusePointsToSellPriceMult);
        }
        else
        {
            tmpWeapon = InventoryScript.weaponInventory.weaponList[draggedItemIdx - InventoryScript.hullsInventory.hullsList.Count];
           
            if (!selectedItemHaveMaxTier)
            {
                if (draggedItemIdx != selectedItemIdx)
                {
                    // A weapon fed into a weapon counts as a breed.
                    isBreed = selectedItemIdx > InventoryScript.hullsInventory.hullsList.Count - 1;
                    draggedFusePoints = CalcFusePointsFromItem(tmpWeapon);
                    if (selectedItemIdx <= InventoryScript.hullsInventory.hullsList.Count - 1)
                    {
                        tmpHull2.fuzePoints += draggedFusePoints;
                        while (tmpHull2.fuzePoints >= Constants.fuzePontsForLvlUp[tmpHull2.currentTier] && tmpHull2.currentTier < InventoryScript.hullsData[tmpHull2.name].tiers.Count - 1)
                        {
                            tmpHull2.fuzePoints -= Constants.fuzePontsForLvlUp[tmpHull2.currentTier];
                            tmpHull2.currentTier++;
                            willLvlUpOnFuse = true;
                        }
                    }
                    else
                    {
                        tmpWeapon2.fuzePoints += draggedFusePoints;
                        while (tmpWeapon2.fuzePoints >= Constants.fuzePontsForLvlUp[tmpWeapon2.currentTier] && tmpWeapon2.currentTier < InventoryScript.weaponsData[tmpWeapon2.name].tiers.Count - 1)
                        {
                            tmpWeapon2.fuzePoints -= Constants.fuzePontsForLvlUp[tmpWeapon2.currentTier];
                            tmpWeapon2.currentTier++;
                            willLvlUpOnFuse = true;
                        }
                    }
                    fuseTooltipText.text = LanguageManager.Instance.GetTextValue(willLvlUpOnFuse ? "lvl_up" : "fuse");
                }
                
            }

            gainedPiasters = tmpWeapon.fuzePoints + Constants.baseFuzePoint;
            for (int i = 0; i < tmpWeapon.currentTier; i++)
            {
                gainedPiasters += Constants.fuzePontsForLvlUp[i];
            }
            gainedPiasters = (int)(gainedPiasters * Constants.FusePointsToSellPriceMult);
        }

        // The fuse tooltip and its price appear only for a positive point gain outside the
        // tutorial; the sell zone also stays hidden during the tutorial.
        if (!selectedItemHaveMaxTier && draggedFusePoints > 0 && !EscHandlerMainMenu.InSetupItemTutorial)
        {
            fusePriceTxt.text = $"<sprite=\"button_icons\" index=\"0\">" + (int)(draggedFusePoints * Constants.FusePointsToUpgradePriceMult);
            escHandler.ShipyardUI.SetFuseTooltipVisibility(true);
        }
        
        sellPriceText.text = $"<sprite=\"button_icons\" index=\"0\">{gainedPiasters}";
        if (!EscHandlerMainMenu.InSetupItemTutorial)
        {
            escHandler.ShipyardUI.SetSellZoneVisibility(true);
        }
    }

    /// <summary>
    /// Previews the fuse while the drag is over the fuse zone. It compares the stored selected
    /// item, read into tmpHull or tmpWeapon, with the prediction from ItemDragStart.
    /// </summary>
    public void HoverOverFuzeZone()
    {
        if (selectedItemIdx <= InventoryScript.hullsInventory.hullsList.Count - 1)
        {
            tmpHull = InventoryScript.hullsInventory.hullsList[selectedItemIdx];
            if (willLvlUpOnFuse)
            {
                // Tier icons between the current and predicted tier switch to the will-be-added
                // sprite.
                for (int i = tmpHull.currentTier; i < tmpHull2.currentTier; i++)
                {
                    itemTierIcons[i].sprite = tierWillBeAddedSprite;
                }
                // The preview bar is full when the prediction lands on the last tier or on exactly
                // 0 points; otherwise it shows the predicted points of the new tier. The current
                // bar is hidden so only the preview is visible.
                if (tmpHull2.currentTier == InventoryScript.hullsData[tmpHull2.name].tiers.Count - 1 || tmpHull2.fuzePoints == 0)
                {
                    addFuzeProgress.fillAmount = 1f;
                }
                else
                {
                    addFuzeProgress.fillAmount = (float)tmpHull2.fuzePoints / (float)Constants.fuzePontsForLvlUp[tmpHull2.currentTier];
                    
                }
                currentFuzeProgress.enabled = false;
                int totalActiveSlots = 0;
                for (int i = 0; i < tmpHull.activeSlots.Length; i++)
                {
                    if (tmpHull.activeSlots[i]) { totalActiveSlots++; }
                }
                // Shows the hp gain between the two tiers, times the hull's hp factor, after the
                // green color string.
                itemStats.text = $"<sprite=\"button_icons\" index=6>{textColorGreenHex}+{(int)((InventoryScript.hullsData[tmpHull.name].tiers[tmpHull2.currentTier].hp - InventoryScript.hullsData[tmpHull.name].tiers[tmpHull.currentTier].hp) * tmpHull.hpFromNominal)}{textColorNormalHex} <sprite=\"button_icons\" index=7>{totalActiveSlots}";
                
            }
            else
            {
                // Without a level up, the preview bar stacks the dragged points on the held ones
                // above the still-visible current bar. Example: 30 held, 40 dragged, cost 100
                // gives 0.7.
                addFuzeProgress.fillAmount = (float)(draggedFusePoints + tmpHull.fuzePoints) / (float)Constants.fuzePontsForLvlUp[tmpHull.currentTier];
            }
        }
        else
        {
            tmpWeapon = InventoryScript.weaponInventory.weaponList[selectedItemIdx - InventoryScript.hullsInventory.hullsList.Count];
            if (willLvlUpOnFuse)
            {
                for (int i = tmpWeapon.currentTier; i < tmpWeapon2.currentTier; i++)
                {
                    itemTierIcons[i].sprite = tierWillBeAddedSprite;
                }
                if (tmpWeapon2.currentTier == InventoryScript.weaponsData[tmpWeapon.name].tiers.Count - 1 || tmpWeapon2.fuzePoints == 0)
                {
                    addFuzeProgress.fillAmount = 1f;
                }
                else
                {
                    addFuzeProgress.fillAmount = (float)tmpWeapon2.fuzePoints / (float)Constants.fuzePontsForLvlUp[tmpWeapon2.currentTier];
                    
                }
                currentFuzeProgress.enabled = false;
                // Empties the reused builder before the stats line is rebuilt.
                stringBuilder.Length = 0;
                stringBuilder.Capacity = 0;
                // Differences between the predicted and current tier, each scaled by the item's
                // own factors; damage keeps the multishot factor and is truncated.
                int dmgDif = (int)(((InventoryScript.weaponsData[tmpWeapon.name].tiers[tmpWeapon2.currentTier].dmg - InventoryScript.weaponsData[tmpWeapon.name].tiers[tmpWeapon.currentTier].dmg) * tmpWeapon.dmgFromNominal + (InventoryScript.weaponsData[tmpWeapon.name].tiers[tmpWeapon2.currentTier].extraDmg - InventoryScript.weaponsData[tmpWeapon.name].tiers[tmpWeapon.currentTier].extraDmg) * tmpWeapon.extraDmgFromNominal) * InventoryScript.weaponsData[tmpWeapon.name].multishot);
                float reloadDif = (InventoryScript.weaponsData[tmpWeapon.name].tiers[tmpWeapon2.currentTier].reload - InventoryScript.weaponsData[tmpWeapon.name].tiers[tmpWeapon.currentTier].reload) * tmpWeapon.realodFromNominal;
                float critChanceDif = (InventoryScript.weaponsData[tmpWeapon.name].tiers[tmpWeapon2.currentTier].critChance - InventoryScript.weaponsData[tmpWeapon.name].tiers[tmpWeapon.currentTier].critChance) * tmpWeapon.critChanceFromNominal;
                stringBuilder.Append("<sprite=\"button_icons\" index=");
                stringBuilder.Append(8 + InventoryScript.weaponsData[tmpWeapon.name].type);
                stringBuilder.Append(">");
                // More damage is green with a plus; less damage is red and keeps its own minus
                // sign.
                if(dmgDif >= 0)
                {
                    stringBuilder.Append(textColorGreenHex).Append("+");
                }
                else
                {
                    stringBuilder.Append(textColorRedHex);
                }
                stringBuilder.Append(dmgDif).Append(" <sprite=\"button_icons\" index=12>");
                // For reload, a drop is the gain, so zero or less is green. A difference within
                // 0.001 of zero gets a written minus, while a clearly negative one prints its own.
                // A longer reload is red with a plus.
                if (reloadDif <= 0)
                {
                    stringBuilder.Append(textColorGreenHex);
                    if(reloadDif > -0.001f)
                    {
                        stringBuilder.Append("-");
                    }
                }
                else
                {
                    stringBuilder.Append(textColorRedHex).Append("+");
                }
                stringBuilder.Append(reloadDif.ToString("F2")).Append(" SEC <sprite=\"button_icons\" index=13>");
                // Crit chance is colored the same way as damage.
                if (critChanceDif >= 0)
                {
                    stringBuilder.Append(textColorGreenHex).Append("+");
                }
                else
                {
                    stringBuilder.Append(textColorRedHex);
                }
                stringBuilder.Append(critChanceDif.ToString("F2")).Append("%");
                itemStats.text = stringBuilder.ToString();
            }
            else
            {
                addFuzeProgress.fillAmount = (float)(draggedFusePoints + tmpWeapon.fuzePoints) / (float)Constants.fuzePontsForLvlUp[tmpWeapon.currentTier];
            }
        }

        addFuzeProgress.enabled = true;
    }

    /// <summary>
    /// Undoes the hover preview when the drag leaves the fuse zone. While a fuse runs it does
    /// nothing, since Fuse has already set the panel.
    /// </summary>
    public void DruggedItemLeftFuzeZone()
    {
        if (inFuseProcess)
        {
            return;
        }
        addFuzeProgress.enabled = false;
        // Only a level-up preview replaced the stats, tier icons and current bar, so only then are
        // they rebuilt from the stored item; otherwise hiding the preview bar is enough.
        if (willLvlUpOnFuse)
        {
            currentFuzeProgress.enabled = true;
            if (selectedItemIdx <= InventoryScript.hullsInventory.hullsList.Count - 1)
            {
                tmpHull = InventoryScript.hullsInventory.hullsList[selectedItemIdx];
                int totalActiveSlots = 0;
                for (int i = 0; i < tmpHull.activeSlots.Length; i++)
                {
                    if (tmpHull.activeSlots[i]) { totalActiveSlots++; }
                }
                for (int i = 0; i < itemTierIcons.Length; i++)
                {
                    itemTierIcons[i].sprite = tmpHull.currentTier > i ? tierFilledSprite : tierEmptySprite;
                }
                itemStats.text = $"<sprite=\"button_icons\" index=6>{(int)(InventoryScript.hullsData[tmpHull.name].tiers[tmpHull.currentTier].hp * tmpHull.hpFromNominal)} <sprite=\"button_icons\" index=7>{totalActiveSlots}";
                
            }
            else
            {
                tmpWeapon = InventoryScript.weaponInventory.weaponList[selectedItemIdx - InventoryScript.hullsInventory.hullsList.Count];
                for (int i = 0; i < itemTierIcons.Length; i++)
                {
                    itemTierIcons[i].sprite =  tmpWeapon.currentTier > i ? tierFilledSprite : tierEmptySprite;
                }
                itemStats.text = $"<sprite=\"button_icons\" index={8 + InventoryScript.weaponsData[tmpWeapon.name].type}>{(int)(InventoryScript.weaponsData[tmpWeapon.name].tiers[tmpWeapon.currentTier].dmg * tmpWeapon.dmgFromNominal + InventoryScript.weaponsData[tmpWeapon.name].tiers[tmpWeapon.currentTier].extraDmg * tmpWeapon.extraDmgFromNominal) * InventoryScript.weaponsData[tmpWeapon.name].multishot} <sprite=\"button_icons\" index=12>{(InventoryScript.weaponsData[tmpWeapon.name].tiers[tmpWeapon.currentTier].reload * tmpWeapon.realodFromNominal).ToString("F2")} SEC <sprite=\"button_icons\" index=13>{(InventoryScript.weaponsData[tmpWeapon.name].tiers[tmpWeapon.currentTier].critChance * tmpWeapon.critChanceFromNominal).ToString("F2")}%";
            }
        }
    }

    /// <summary>
    /// Hides both drop zones shown by ItemDragStart.
    /// </summary>
    public void ItemDragEnd()
    {
        escHandler.ShipyardUI.SetSellZoneVisibility(false);
        escHandler.ShipyardUI.SetFuseTooltipVisibility(false);
    }

    /// <summary>
    /// Points a dragged hull gives the selected item: (baseFuzePoint + invested points *
    /// fuzePointsLossMult) * similarity * material factor, truncated. Invested points are the held
    /// points plus the cost of each tier already passed.
    /// </summary>
    private int CalcFusePointsFromItem(InventoryScript.InventoryHullData hull)
    {
        int tmpFuzePoints = hull.fuzePoints;
        for (int i = 0; i < hull.currentTier; i++)
        {
            tmpFuzePoints += Constants.fuzePontsForLvlUp[i];
        }

        // A hull fed to a weapon gets fuseNoSimilarityMult. A hull fed to a hull gets
        // fuseSameItemTypeMult when the hull data types match, otherwise fuseSameItemSortMult.
        float similarMult = Constants.fuseNoSimilarityMult;
        if (selectedItemIdx <= InventoryScript.hullsInventory.hullsList.Count - 1)
        {
            if (InventoryScript.hullsData[InventoryScript.hullsInventory.hullsList[selectedItemIdx].name].type == InventoryScript.hullsData[hull.name].type)
            {
                similarMult = Constants.fuseSameItemTypeMult; 
            }
            else
            {
                similarMult = Constants.fuseSameItemSortMult; 
            }

        }

        // The material gap is the target's mat minus the dragged hull's. A target higher by 2 or
        // more gives fuseWorseBy2MatMult, higher by 1 gives fuseWorseBy1MatMult, and an equal or
        // lower target keeps 1.
        float matMult = 1f;
        int itemsMatDif;
        if (selectedItemIdx <= InventoryScript.hullsInventory.hullsList.Count - 1)
        {
            itemsMatDif = InventoryScript.hullsData[InventoryScript.hullsInventory.hullsList[selectedItemIdx].name].mat - InventoryScript.hullsData[hull.name].mat;
        }
        else
        {
            itemsMatDif = InventoryScript.weaponsData[InventoryScript.weaponInventory.weaponList[selectedItemIdx - InventoryScript.hullsInventory.hullsList.Count].name].mat - InventoryScript.hullsData[hull.name].mat;
        }
        if (itemsMatDif > 1)
        {
            matMult = Constants.fuseWorseBy2MatMult;
        }
        else if (itemsMatDif > 0)
        {
            matMult = Constants.fuseWorseBy1MatMult;
        }

        // Example: 130 invested, base 10, loss 0.5 and both factors 1 give 10 + 65 = 75.
        return (int)((Constants.baseFuzePoint + tmpFuzePoints * Constants.fuzePointsLossMult) * similarMult * matMult);
    }

    /// <summary>
    /// Weapon version of the same formula; the similarity bonus applies only when the selected item
    /// is a weapon.
    /// </summary>
    private int CalcFusePointsFromItem(InventoryScript.InventoryWeaponData weapon)
    {
        int tmpFuzePoints = weapon.fuzePoints;
        for (int i = 0; i < weapon.currentTier; i++)
        {
            tmpFuzePoints += Constants.fuzePontsForLvlUp[i];
        }

        float similarMult = Constants.fuseNoSimilarityMult;
        if (selectedItemIdx > InventoryScript.hullsInventory.hullsList.Count - 1)
        {
            if (InventoryScript.weaponsData[InventoryScript.weaponInventory.weaponList[selectedItemIdx - InventoryScript.hullsInventory.hullsList.Count].name].type == InventoryScript.weaponsData[weapon.name].type)
            {
                similarMult = Constants.fuseSameItemTypeMult;
            }
            else
            {
                similarMult = Constants.fuseSameItemSortMult;
            }
                
        }

        float matMult = 1f;
        int itemsMatDif;
        // Here the material gap is dragged minus target, the reverse of the hull version, and both
        // directions count. +2 or more is better by 2, +1 better by 1, -1 worse by 1, -2 or less
        // worse by 2, and 0 keeps 1.
        if (selectedItemIdx <= InventoryScript.hullsInventory.hullsList.Count - 1)
        {
            itemsMatDif = InventoryScript.weaponsData[weapon.name].mat - InventoryScript.hullsData[InventoryScript.hullsInventory.hullsList[selectedItemIdx].name].mat;
        }
        else
        {
            itemsMatDif = InventoryScript.weaponsData[weapon.name].mat - InventoryScript.weaponsData[InventoryScript.weaponInventory.weaponList[selectedItemIdx - InventoryScript.hullsInventory.hullsList.Count].name].mat;
        }
        if (itemsMatDif > 1)
        {
            matMult = Constants.fuseBetterBy2MatMult;
        }
        else if (itemsMatDif > 0)
        {
            matMult = Constants.fuseBetterBy1MatMult;
        }
        else if(itemsMatDif == -1)
        {
            matMult = Constants.fuseWorseBy1MatMult;
        }
        else if(itemsMatDif < -1)
        {
            matMult = Constants.fuseWorseBy2MatMult;
        }

        return (int)((Constants.baseFuzePoint + tmpFuzePoints * Constants.fuzePointsLossMult) * similarMult * matMult);
    }

    /// <summary>
    /// Builds the player's ship setup for storage and saves it as JSON under
    /// current_players_ship_setup. It holds the device id, avatar level (1 if unsaved), the
    /// selected hull or hull 0, nickname, each installed weapon by slot, abilities, mana and
    /// trophies. It reads saved state only and leaves the displayed ship untouched.
    /// </summary>
    public void WriteCurrentPlayerShipSetup()
    {
        BackendCommunicationHandler.ShipSetupData tmpShipSetup = BackendCommunicationHandler.ShipSetupData.DefaultValue();

        tmpShipSetup.DeviceId = BackendCommunicationHandler.GetDeviceId();

        tmpShipSetup.Lvl = 1;
        if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("current_avatar_lvl"))
        {
            tmpShipSetup.Lvl = SecPlayerPrefs.SecurePlayerPrefs.GetInt("current_avatar_lvl");
        }
        // Same hull choice as UpdateShip: the first hull flagged selected, else hull 0.
        InventoryScript.InventoryHullData mostSuitableHull = InventoryScript.hullsInventory.hullsList[0];


        for (int i = 0; i < InventoryScript.hullsInventory.hullsList.Count; i++)
        {
            if (InventoryScript.hullsInventory.hullsList[i].selected)
            {
                mostSuitableHull = InventoryScript.hullsInventory.hullsList[i];
                break;
            }
        }
        tmpShipSetup.NickName = string.Empty;
        if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("nickname"))
        {
            tmpShipSetup.NickName = SecPlayerPrefs.SecurePlayerPrefs.GetString("nickname");
        }

        tmpShipSetup.ShipName = mostSuitableHull.name;
        tmpShipSetup.ShipTier = mostSuitableHull.currentTier;
        tmpShipSetup.ShipActiveSlots = mostSuitableHull.activeSlots;
        tmpShipSetup.ShipHpFromNominal = mostSuitableHull.hpFromNominal;


        for (int i = 0; i < InventoryScript.weaponInventory.weaponList.Count; i++)
        {
            if (InventoryScript.weaponInventory.weaponList[i].installedSlotIdx >= 0)
            {
                tmpShipSetup.InstalledItemNames[InventoryScript.weaponInventory.weaponList[i].installedSlotIdx] = InventoryScript.weaponInventory.weaponList[i].name;
                tmpShipSetup.InstalledItemTiers[InventoryScript.weaponInventory.weaponList[i].installedSlotIdx] = InventoryScript.weaponInventory.weaponList[i].currentTier;
                tmpShipSetup.ItemsDmg[InventoryScript.weaponInventory.weaponList[i].installedSlotIdx] = InventoryScript.weaponInventory.weaponList[i].dmgFromNominal;
                tmpShipSetup.ItemsExtraDmg[InventoryScript.weaponInventory.weaponList[i].installedSlotIdx] = InventoryScript.weaponInventory.weaponList[i].extraDmgFromNominal;
                tmpShipSetup.ItemsCritChance[InventoryScript.weaponInventory.weaponList[i].installedSlotIdx] = InventoryScript.weaponInventory.weaponList[i].critChanceFromNominal;
                tmpShipSetup.ItemsReload[InventoryScript.weaponInventory.weaponList[i].installedSlotIdx] = InventoryScript.weaponInventory.weaponList[i].realodFromNominal;
            }
        }
        // Each ability with a saved tier is added as its name with the tier number appended; an
        // ability at tier 2 gets 2 appended.
        for (int i = 0; i < Constants.abilites.Length; i++)
        {
            if (SecPlayerPrefs.SecurePlayerPrefs.HasKey(Constants.abilites[i] + "_current_tier"))
            {
                tmpShipSetup.ActiveAbilites.Add(Constants.abilites[i] + SecPlayerPrefs.SecurePlayerPrefs.GetInt(Constants.abilites[i] + "_current_tier"));
            }
        }

        tmpShipSetup.Mana = 0;
        if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("current_mana"))
        {
            tmpShipSetup.Mana = SecPlayerPrefs.SecurePlayerPrefs.GetInt("current_mana");
        }
        tmpShipSetup.Trophies = 0;
        if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("current_stars_count"))
        {
            tmpShipSetup.Trophies = SecPlayerPrefs.SecurePlayerPrefs.GetInt("current_stars_count");
        }
        SecPlayerPrefs.SecurePlayerPrefs.SetString("current_players_ship_setup", JsonUtility.ToJson(tmpShipSetup));
    }

    /// <summary>
    /// Slides the ship to world position newPos over 0.33 s. The start local position is saved for
    /// ReturnOnScreenShipToDefaultPos, so a second move before returning overwrites it with the
    /// moved position.
    /// </summary>
    public void MoveOnScreenShipToPos(Vector3 newPos)
    {
        harborShipLocalPos = onScreenShip.transform.localPosition;

        // The tween is targeted at the ship so the return can kill it.
        DOTween.To(
                () => { return onScreenShip.transform.position; },
                x => { onScreenShip.transform.position = x; },
                newPos, 0.33f).SetEase(Ease.OutExpo).SetTarget(onScreenShip).Play();
    }

    public void ReturnOnScreenShipToDefaultPos()
    {
        // Stops a move still running, leaving the ship where it is, then slides its local position
        // back to the saved one.
        DOTween.Kill(onScreenShip, false);
        DOTween.To(
                () => { return onScreenShip.transform.localPosition; },
                x => { onScreenShip.transform.localPosition = x; },
                harborShipLocalPos, 0.33f).SetEase(Ease.OutExpo).Play();
    }
}

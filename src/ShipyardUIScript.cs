/*
 * Runs the shipyard menu. On show it enables the drop zones, notifies the harbor, animates the
 * background in, pins the upgrade and sell drop colliders to screen edges and turns on item
 * drag-and-drop. On hide it turns off drag-and-drop and both zones, and clears the isNew flag on
 * every weapon and hull, saving only if a flag changed. StartExitFromShipyardTutor and
 * BeforeDeactivateSelf bracket the exit tutorial through the static flag inExitShipyardTutorial.
 */
using UnityEngine;
using DG.Tweening;

public class ShipyardUIScript : BaseUIMenu
{
    [SerializeField] private Transform shipyardBgTransform;
    [SerializeField] private Animator shipyardBgAnimator;
    [SerializeField] private Animator dropZonesAnimator;
    [SerializeField] private Collider2D upgradeZoneCollider;
    [SerializeField] private Collider2D sellZoneCollider;
    [SerializeField] private Animator exitShipyardTutorHand;
    [SerializeField] private RectTransform backBtnRect;

    /// <summary>
    /// Static, so it outlives a Hide call; only BeforeDeactivateSelf clears it.
    /// </summary>
    public static bool inExitShipyardTutorial;
    
    public override void Show(bool goingBack = false)
    {
        base.Show(goingBack);

        dropZonesAnimator.gameObject.SetActive(true);

        ((EscHandlerMainMenu)escHandler).harborScript.OnOpenShipyard();

        shipyardBgAnimator.SetBool("visible", true);

        Camera cam = Camera.main;

        Vector3 pos = cam.transform.position;
        // orthographicSize * aspect is half the visible width, so the upgrade zone sits on the
        // left screen edge at the camera's height.
        pos.x -= cam.orthographicSize * cam.aspect;
        pos.z = 0f;
        upgradeZoneCollider.transform.position = pos;

        pos.x = cam.transform.position.x + cam.orthographicSize * cam.aspect;
        // pos still holds the camera's y, so the sell zone lands at the bottom-right corner. With
        // the camera at (0,0), size 5 and aspect 1.6 it goes to (8,-5).
        pos.y -= cam.orthographicSize;
        sellZoneCollider.transform.position = pos;

        CatSlotScript.ItemsDragNDropEnabled = true;

        sfxManager.PlayShipyardInOutAudio();
    }
    public override void Hide()
    {
        // Keeps the inventory pass, save and sound from running twice on repeated Hide calls.
        if (!visible) return;
        base.Hide();

        SetSellZoneVisibility(false);
        SetFuseTooltipVisibility(false);

        shipyardBgAnimator.SetBool("visible", false);

        CatSlotScript.ItemsDragNDropEnabled = false;

        bool changed = false;
        for (int i = 0; i < InventoryScript.weaponInventory.weaponList.Count; i++)
        {
            if (InventoryScript.weaponInventory.weaponList[i].isNew)
            {
                changed = true;
                // Read-modify-write, so the change reaches the list even when the entry type is a
                // value type.
                InventoryScript.InventoryWeaponData data = InventoryScript.weaponInventory.weaponList[i];
                data.isNew = false;
                InventoryScript.weaponInventory.weaponList[i] = data;
            }
        }

        for (int i = 0; i < InventoryScript.hullsInventory.hullsList.Count; i++)
        {
            if (InventoryScript.hullsInventory.hullsList[i].isNew)
            {
                changed = true;
                InventoryScript.InventoryHullData data = InventoryScript.hullsInventory.hullsList[i];
                data.isNew = false;
                InventoryScript.hullsInventory.hullsList[i] = data;
            }
        }
        // Saves once after both loops, and only when at least one flag was cleared.
        if (changed) InventoryScript.SaveInventory();

        sfxManager.PlayShipyardInOutAudio();

        // Hide only removes the blackout and hand. The flag stays set for BeforeDeactivateSelf to
        // consume.
        if (inExitShipyardTutorial)
        {
            escHandler.TutorBlackout.Hide();
            exitShipyardTutorHand.SetBool("visible", false);
        }
    }
    
    public void SetSellZoneVisibility(bool v)
    {
        dropZonesAnimator.SetBool("sell_visible", v);
        sellZoneCollider.enabled = v;
    }
    public void SetFuseTooltipVisibility(bool v)
    {
        mAnimator.SetBool("fuse_tooltip_visible", v);
        upgradeZoneCollider.enabled = v;
    }

    public void StartExitFromShipyardTutor()
    {
        // Cuts the blackout open around the back button so it is the highlighted target.
        escHandler.TutorBlackout.SetCutoutOverUiObj(backBtnRect.position, 500);
        escHandler.TutorBlackout.Show(false);
        exitShipyardTutorHand.gameObject.SetActive(true);
        inExitShipyardTutorial = true;
    }
    protected override void BeforeDeactivateSelf()
    {
        if(inExitShipyardTutorial)
        {
            exitShipyardTutorHand.gameObject.SetActive(false);
            // Runs once per tutorial, because the flag is cleared right after. It queues the
            // level-up display and the league tutorial, shown after a 0.5 s delay.
            MapSceneManager.mustShowLvlUp = true;
            EscHandlerMainMenu.InStartLeagueTutor = true;
            inExitShipyardTutorial = false;
            ((EscHandlerMainMenu)escHandler).mapSceneMngr.ShowStuffAfterGameplayWithDelay(0.5f); // we show leagues with lvl up
        }
    }
    public void PlayLvlUpProgressBlink()
    {
        mAnimator.SetTrigger("progress_lvlup_blink");
    }
}

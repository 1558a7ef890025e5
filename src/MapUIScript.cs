/*
 * Positions and reveals the map screen: the stored league x is clamped, then the map decorations,
 * harbor objects and main camera are all moved to that x, and the camera eases up to y 0 over one
 * second. Show hands control to GameMapScript's EnableTouch when the ease ends, and ShowLvlUp
 * hands it to MoveToNextLeague instead. Hide disables touch and clears the goingToMap flags on
 * both other menus. The escape handler's cameraIsMooving flag stays true for the one second the
 * ease lasts.
 */
using UnityEngine;
using System.Linq;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Core;


public class MapUIScript : BaseUIMenu
{
    [SerializeField]
    GameMapScript mapScript;
    [SerializeField]
    Transform mapDecorations;
    [SerializeField]
    Transform harborStuff;
    public static Vector3 currentLeagueCirclePos;

    
    public override void Show(bool goingBack = false)
    {
        if (visible)
            return;

        if (!goingBack)
            LeagueTableMenu.goingToMap = true;
        base.Show(goingBack);
        
        // Clamps into the range 0 to 20.5 and stores the result back in the static field, so later
        // reads see the clamped value; for example -3 becomes 0 and 25 becomes 20.5.
        currentLeagueCirclePos.x = Mathf.Min(Mathf.Max(0, currentLeagueCirclePos.x), 20.5f);
        Vector3 pos = mapDecorations.position;
        pos.x = currentLeagueCirclePos.x;
        mapDecorations.position = pos;

        pos = Camera.main.transform.position;
        pos.x = currentLeagueCirclePos.x;
        Camera.main.transform.position = pos;

        pos = harborStuff.position;
        pos.x = currentLeagueCirclePos.x;
        harborStuff.position = pos;

        (escHandler as EscHandlerMainMenu).cameraIsMooving = true;
        // The end value is built after the x move above, so only y changes; the one-second Invoke
        // below matches this tween's duration.
        DOTween.To(() => Camera.main.transform.position,
                   x => Camera.main.transform.position = x,
                   new Vector3(Camera.main.transform.position.x, 0, Camera.main.transform.position.z), 1).SetEase(Ease.OutExpo).OnComplete(mapScript.EnableTouch).Play();
        Invoke("CameraMovementFinished", 1);
    }

    public void ShowLvlUp()
    {
        HarborUIScript.goingToMap = true;
        base.Show();

        currentLeagueCirclePos.x = Mathf.Min(Mathf.Max(0, currentLeagueCirclePos.x), 20.5f);
        Vector3 pos = mapDecorations.position;
        pos.x = currentLeagueCirclePos.x;
        mapDecorations.position = pos;

        pos = Camera.main.transform.position;
        pos.x = currentLeagueCirclePos.x;
        Camera.main.transform.position = pos;

        pos = harborStuff.position;
        pos.x = currentLeagueCirclePos.x;
        harborStuff.position = pos;

        (escHandler as EscHandlerMainMenu).cameraIsMooving = true;
        DOTween.To(() => Camera.main.transform.position,
                   x => Camera.main.transform.position = x,
                   new Vector3(Camera.main.transform.position.x, 0, Camera.main.transform.position.z), 1).SetEase(Ease.OutExpo).OnComplete(mapScript.MoveToNextLeague).Play();
        Invoke("CameraMovementFinished", 1);
    }

    void CameraMovementFinished()
    {
        (escHandler as EscHandlerMainMenu).cameraIsMooving = false;
    }

    public override void Hide()
    {
        if (!visible)
            return;
        base.Hide();
        mapScript.DisableTouch();

        HarborUIScript.goingToMap = false;
        LeagueTableMenu.goingToMap = false;
    }

    public void ReturnCameraToHarbor()
    {
        DOTween.To(() => Camera.main.transform.position,
           x => Camera.main.transform.position = x,
           new Vector3(Camera.main.transform.position.x, -6.91f, Camera.main.transform.position.z), 1).SetEase(Ease.OutExpo).Play();
    }
}

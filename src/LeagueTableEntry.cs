/*
 * One row of the league table. It holds the place and nick text, the trophy count and the medal
 * images. A click asks the shared static table to highlight this row's Idx and plays a click
 * sound. Selection and even-row state are passed to Animator booleans, and Init fetches the
 * Animator lazily on first use.
 */
using SPStudios.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeagueTableEntry : MonoBehaviour
{
    public TextMeshProUGUI PlaceAndNick;
    public TextMeshProUGUI TrophiesCount;
    public Button RowButton;
    public GameObject goldImg;
    public GameObject silverImg;
    public GameObject bronzeImg;
    /// <summary>
    /// Shared by every row, so it must be assigned before any row is clicked.
    /// </summary>
    public static LeagueTableMenu leagueTable;
    public Image prizePlaceHightlightImage;
    public int Idx;
    private Animator mAnimator;

    private bool inited;

    private void Init()
    {
        if (inited)
        {
            return;
        }
        mAnimator = GetComponent<Animator>();
        inited = true;
    }

    public void OnClick()
    {
        leagueTable.HighlightPlayerByIdx(Idx, false);
        Singletons.Get<SfxManager>().PlayButtonClick();
    }

    public void SetSelected(bool s, bool opp = false)
    {
        Init();
        // Opponent selection sets only "selected_enemy" and leaves "selected" as it was. Otherwise
        // both flags are written.
        if (opp)
        {
            mAnimator.SetBool("selected_enemy", opp);
            return;
        }
        mAnimator.SetBool("selected_enemy", opp);
        mAnimator.SetBool("selected", s);
    }

    public void SetEven(bool e)
    {
        Init();
        mAnimator.SetBool("even", e);
    }
}

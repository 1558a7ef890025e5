/*
 * Shows one tab's content at a time and swaps button sprites to mark it. Content and buttons are
 * paired by index, so tabButtons needs at least as many entries as tabsContent.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabView : MonoBehaviour 
{
    [SerializeField] private GameObject[] tabsContent;
    [SerializeField] private Button[] tabButtons;
    [SerializeField] private int defaultIdx;

    [SerializeField] private Sprite tabButtonNormal;
    [SerializeField] private Sprite tabButtonSelected;

    /// <summary>
    /// -1 means no tab is selected; selecting the current tab again does nothing.
    /// </summary>
    private int currentSelectedIdx = -1;

    public void ActivateTabByIdx(int idx)
    {
        if(currentSelectedIdx == idx)
        {
            return;
        }
        currentSelectedIdx = idx;
        for (int i = 0; i < tabsContent.Length; i++)
        {
            tabsContent[i].SetActive(i == currentSelectedIdx);
            tabButtons[i].GetComponent<Image>().sprite = (i == currentSelectedIdx) ? tabButtonSelected : tabButtonNormal;
        }
    }

    /// <summary>
    /// With the index at -1 no button matches, so every button gets the normal sprite; tab content
    /// visibility is left as it was.
    /// </summary>
    public void ResetSelection()
    {
        currentSelectedIdx = -1;

        for (int i = 0; i < tabsContent.Length; i++)
        {
            tabButtons[i].GetComponent<Image>().sprite = (i == currentSelectedIdx) ? tabButtonSelected : tabButtonNormal;
        }
    }

    /// <summary>
    /// An index outside the array disables every button.
    /// </summary>
    public void DisableTabButtonsExceptIdx(int idx)
    {
        for (int i = 0; i < tabButtons.Length; i++)
        {
            tabButtons[i].interactable = (i == idx);
        }
    }

    public void EnableTabButtons()
    {
        foreach (Button b in tabButtons)
        {
            b.interactable = true;
        }
    }
}

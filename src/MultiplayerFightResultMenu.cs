/*
 * Shows the result of a multiplayer fight, credits its reward to the saved money, and can return
 * to the map.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using SPStudios.Tools;

public class MultiplayerFightResultMenu : BaseUIMenu
{
	[SerializeField]
	private Text fightResult;
	
	[SerializeField]
	private Text trophiesCount;
	
	[SerializeField]
	private Text piastres;

	private int trophies;

    private float hpLeft;

    public int Trophies
	{
		set { trophies = value; }
	}

    public float HpLeft
    {
        set { hpLeft = value; }
    }

	/// <summary>
	/// Trophies and HpLeft must be set before Show. A win pays 200 times hpLeft times avatar level,
	/// truncated, so hpLeft 0.5 at level 3 gives 300; a loss pays 0. Money is read as a float and
	/// saved back as an int.
	/// </summary>
	public override void Show(bool goingBack = false)
	{
		base.Show();
		
		fightResult.text = trophies > 0 ? "YOU WIN!" : "YOU LOST!";
		
		trophiesCount.text = trophies + string.Empty;

        int avatarLvl = 1;
        if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("current_avatar_lvl"))
        {
            avatarLvl = SecPlayerPrefs.SecurePlayerPrefs.GetInt("current_avatar_lvl");
        }

        int piastreCnt = trophies > 0 ? ((int)(200f * hpLeft * avatarLvl)) : 0;
		piastres.text = piastreCnt + string.Empty;

		int money = 0;
		if(SecPlayerPrefs.SecurePlayerPrefs.HasKey("money"))
		{
			money = (int)SecPlayerPrefs.SecurePlayerPrefs.GetFloat("money");
		}
		
		money += piastreCnt;
		
		SecPlayerPrefs.SecurePlayerPrefs.SetInt("money", money);
	}
	
	public void ToMainMenu()
	{
		Singletons.UnregisterAllSingletons();
		SpecialEffectsHelper.SlowMotion(1f);
		SceneManager.LoadScene("map");
	}
}

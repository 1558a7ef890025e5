/*
 * Sets up the Facebook SDK on Awake and offers button handlers. One logs in with three read
 * permissions and loads player data from the backend on success. The others open a haptics example
 * scene, grant content, or wipe saved data. OpenAllContent and Reset both unregister all
 * singletons before loading a scene.
 */
using System.Collections.Generic;
using Facebook.Unity;
using SPStudios.Tools;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FbLogin : MonoBehaviour
{
	private void Awake()
	{
		// Init runs only the first time, with no callbacks; on later Awakes the SDK is already
		// initialized, so only ActivateApp runs.
		if (!FB.IsInitialized)
		{
			FB.Init(null, null, null);
		}
		else
		{
			FB.ActivateApp();
		}
	}

	public void FBLogIn()
	{
		if (!FB.IsLoggedIn)
		{
			List<string> perms = new List<string>
			{
				"public_profile",
				"email",
				"user_friends"
			};
			FB.LogInWithReadPermissions(perms, FBLogInCallback);
		}
	}

	private void FBLogInCallback(ILoginResult res)
	{
		if (FB.IsLoggedIn)
		{
			// Player data loads only on a successful login; failure or cancel does nothing.
			BackendCommunicationHandler.instance.LoadPlayerData();
		}
	}

	public void OpenVibroTestScene()
	{
		SceneManager.LoadScene("iOSHapticFeedbackExampleScene");
	}

	public void OpenAllContent()
	{
		// Marks the weapon and shield tutorials as learned, grants currency, adds two hulls and
		// four weapons, and sets "used_cheat".
		SecPlayerPrefs.SecurePlayerPrefs.SetBool("harpoon_is_learned", true);
		SecPlayerPrefs.SecurePlayerPrefs.SetBool("cannon_is_learned", true);
		SecPlayerPrefs.SecurePlayerPrefs.SetBool("torpedo_is_learned", true);
		SecPlayerPrefs.SecurePlayerPrefs.SetBool("rifle_is_learned", true);
		SecPlayerPrefs.SecurePlayerPrefs.SetBool("harpoon_is_learned", true);
		SecPlayerPrefs.SecurePlayerPrefs.SetBool("tesla_is_learned_boss", true);
		SecPlayerPrefs.SecurePlayerPrefs.SetBool("boss_fatality_learned", true);
		SecPlayerPrefs.SecurePlayerPrefs.SetBool("ultra_lightning_learned", true);
		SecPlayerPrefs.SecurePlayerPrefs.SetBool("shield_air_exposed_learned", true);
		SecPlayerPrefs.SecurePlayerPrefs.SetBool("shield_water_exposed_learned", true);
		SecPlayerPrefs.SecurePlayerPrefs.SetBool("shield_underwater_exposed_learned", true);
		int savedLvl = 1;
		if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("current_avatar_lvl"))
		{
			savedLvl = SecPlayerPrefs.SecurePlayerPrefs.GetInt("current_avatar_lvl");
		}
		// The drops below run while the stored level reads 98. It is then restored, e.g. a saved
		// 12 goes back to 12, and a missing key comes back as 1.
		SecPlayerPrefs.SecurePlayerPrefs.SetInt("current_avatar_lvl", 98);
		SecPlayerPrefs.SecurePlayerPrefs.SetFloat("money", 99999f);
		SecPlayerPrefs.SecurePlayerPrefs.SetFloat("ruby", 9999f);
		InventoryScript.AddToInventory(InventoryScript.DropHull(string.Empty));
		InventoryScript.AddToInventory(InventoryScript.DropHull(string.Empty));
		InventoryScript.AddToInventory(InventoryScript.DropWeapon(string.Empty));
		InventoryScript.AddToInventory(InventoryScript.DropWeapon(string.Empty));
		InventoryScript.AddToInventory(InventoryScript.DropWeapon(string.Empty));
		InventoryScript.AddToInventory(InventoryScript.DropWeapon(string.Empty));
		InventoryScript.SaveInventory();
		SecPlayerPrefs.SecurePlayerPrefs.SetBool("used_cheat", true);
		SecPlayerPrefs.SecurePlayerPrefs.SetBool("upgrade_tutorial_complete", true);
		SecPlayerPrefs.SecurePlayerPrefs.SetBool("first_sniper_dropped", true);
		SecPlayerPrefs.SecurePlayerPrefs.SetInt("current_avatar_lvl", savedLvl);
		Singletons.UnregisterAllSingletons();
		SceneManager.LoadScene("map");
	}

	public void Reset()
	{
		// Unity's editor also calls a MonoBehaviour method named Reset when the component is added
		// or reset in the Inspector, so this wipe runs then too.
		SecPlayerPrefs.SecurePlayerPrefs.DeleteAll();
		LevelsLibrary.ClearUnlockedPatterns();
		Singletons.UnregisterAllSingletons();
		InventoryScript.Init();
		SceneManager.LoadScene("InitScene");
	}
}

/*
 * Fades a splash image out over 0.3 s on a fresh start, and hides it at once when the
 * "return_from_lvl" key is present, deleting that key.
 */
using UnityEngine;
using UnityEngine.UI;
using SecPlayerPrefs;

public class SplashImage : MonoBehaviour 
{
    [SerializeField] private Image splashImage;

	// Use this for initialization
	void Awake () 
    {
        if (!SecurePlayerPrefs.HasKey("return_from_lvl"))
        {
            splashImage.canvasRenderer.SetAlpha(1.0f);
            splashImage.CrossFadeAlpha(0.0f, 0.3f, false);
            Invoke("DisableSelf", 0.31f);
        }
        else
        {
            DisableSelf();
            SecurePlayerPrefs.DeleteKey("return_from_lvl");
        }
    }

    void DisableSelf()
    {
        splashImage.gameObject.SetActive(false);
    }

}

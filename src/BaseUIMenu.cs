/*
 * Base menu that shows and hides its GameObject with an optional Animator "visible" bool and
 * open/close sounds, initialising itself on first use. Show activates the object at once and
 * registers it with the EscHandler stack. Hide starts a timer coroutine that deactivates the
 * object after visibilityChangeDuration, so a hide animation can play first. A Show during that
 * wait stops the timer, so the object stays active.
 */
using System.Collections;
using UnityEngine;
using SPStudios.Tools;

public class BaseUIMenu : MonoBehaviour
{
    public float visibilityChangeDuration = 0.3f;
    public bool fullScreen = true;
    [SerializeField] protected bool showHideWithSound = true;
    [SerializeField] protected bool disableSelfAfterHide = true;

    /// <summary>
    /// Caches the Animator and the shared SfxManager. An override that skips base leaves
    /// hasAnimator false.
    /// </summary>
    protected virtual void Init()
    {
        this.mAnimator = base.GetComponent<Animator>();
        this.hasAnimator = (this.mAnimator != null);
        BaseUIMenu.sfxManager = Singletons.Get<SfxManager>();
        this.inited = true;
    }

    public virtual void Show(bool goingBack = false)
    {
        if (this.visible)
        {
            return;
        }
        if (!this.inited)
        {
            this.Init();
        }
        this.visible = true;
        base.gameObject.SetActive(true);
        base.StopCoroutine("StartHideTimeout");
        if (this.hasAnimator)
        {
            this.mAnimator.SetBool("visible", this.visible);
        }
        // When goingBack is true the menu is shown without being pushed onto the EscHandler stack
        // again.
        if (this.escHandler != null && !goingBack)
        {
            this.escHandler.AddMenuToStack(this);
        }
        if (this.showHideWithSound)
        {
            BaseUIMenu.sfxManager.PlayWindowOpen();
        }
    }

    public virtual void Hide()
    {
        if (!this.visible)
            return;

        if (!this.inited)
        {
            this.Init();
        }
        this.visible = false;
        if (this.hasAnimator)
        {
            this.mAnimator.SetBool("visible", this.visible);
        }
        if (showHideWithSound)
        {
            sfxManager.PlayWindowClose();
        }
        if (disableSelfAfterHide)
        {
            // Started by name, so StopCoroutine by name ends an earlier timer and only one counts
            // down.
            StopCoroutine("StartHideTimeout");
            this.hideTimer = this.visibilityChangeDuration;
            base.StartCoroutine("StartHideTimeout");
        }
    }

    /// <summary>
    /// Uses unscaled time, so menus still close while Time.timeScale is 0; with the default 0.3 s
    /// this is about 18 frames at 60 fps. It deactivates the object only if the menu is still
    /// hidden when the timer expires.
    /// </summary>
    protected IEnumerator StartHideTimeout()
    {
        while (this.hideTimer > 0f)
        {
            this.hideTimer -= Time.unscaledDeltaTime;
            if (this.hideTimer <= 0f && !this.visible)
            {
            	this.BeforeDeactivateSelf();
                base.gameObject.SetActive(false);
            }
            yield return null;
        }
    }

    protected virtual void BeforeDeactivateSelf()
    {
        
    }

    protected bool visible;

    protected bool inited;

    protected float hideTimer;

    public EscHandler escHandler;

    public string menuId;

    protected Animator mAnimator;

    protected bool hasAnimator;

    protected static SfxManager sfxManager;
}

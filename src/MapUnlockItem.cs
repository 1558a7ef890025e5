/*
 * Shows one map item as locked or unlocked for the current league. For the league that matches its
 * level exactly, it also fades its text to opaque and plays a pooled unlock effect with a sound.
 */
using UnityEngine;
using DG.Tweening;
using SPStudios.Tools;

public class MapUnlockItem : MonoBehaviour
{
	[SerializeField]
	int UnlockAtLvl;
	[SerializeField]
	TextMesh text;
	Animator mAnimator;
	bool init = false;

	void Init()
	{
		if (init)
			return;
		mAnimator = GetComponent<Animator>();

		init = true;
	}

	public void Reset()
	{
		Init();

		mAnimator.SetBool("unlocked", MapLvlCircle.currentLeague >= UnlockAtLvl);
		if (MapLvlCircle.currentLeague == UnlockAtLvl)
		{
			if(text != null)
            {
				Color32 col = text.color;
				col.a = 255;
				DOTween.To(() => text.color,
									 x => text.color = x,
									 col, 0.1f).SetEase(Ease.Linear).SetUpdate(true).Play();
			}

            // for effect
            GameObject pSys = QuickPool.ObjectsPool.Spawn("MapItemUnlockEffect", transform.position, Quaternion.identity);
            // The sound plays only when the pool returned an effect.
            if (pSys != null)
            {
                pSys.GetComponent<ReturnParticleSysToPool>().InitEffect();
                Singletons.Get<SfxManager>().PlayMapItemUnlockedSound();
            }
        }
	}
}

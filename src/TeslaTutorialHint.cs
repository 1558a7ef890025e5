/*
 * Plays an endlessly repeating hand animation toward a target position. When hidden, it stops that
 * motion, fades the child sprite out and despawns the object. ShowHandAnimation must run before
 * HideHandAnimation, because the sequence only exists after it.
 */
using UnityEngine;
using DG.Tweening;

public class TeslaTutorialHint : MonoBehaviour
{
	SpriteRenderer sprite;
	Sequence sequence;


  void Awake() {
    sprite = GetComponentInChildren<SpriteRenderer>();
  }


	public void ShowHandAnimation(Vector3 endPosition){
		sequence = DOTween.Sequence ();
		// -1 means endless loops; Yoyo moves the hand to endPosition and back until it is killed.
		sequence.SetLoops (-1, LoopType.Yoyo);
		// Runs on unscaled time, so the hand keeps moving when the time scale is changed.
		sequence.SetUpdate (true);
		sequence.Append(DOTween.To (() => { return transform.localPosition; }, x => { transform.localPosition = x; }, endPosition, 1f).SetEase(Ease.InOutQuad));
		sequence.Play ();
	}

  public void HideHandAnimation() {
    sequence.Kill();
    DOTween.To(()=> { return sprite.color; }, x=> { sprite.color = x; }, new Color(1, 1, 1, 0), 0.5f).OnComplete(FadeFinished).Play();
  }

  void FadeFinished() {
    QuickPool.ObjectsPool.Despawn(gameObject);
  }
  
}

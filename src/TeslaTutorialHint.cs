using UnityEngine;
using DG.Tweening;

public class TeslaTutorialHint : MonoBehaviour
{
	SpriteRenderer sprite;
	Sequence sequence2;


  void Awake() {
    sprite = GetComponentInChildren<SpriteRenderer>();
  }


	public void ShowHandAnimation(Vector3 endPosition){
		sequence2 = DOTween.Sequence ();
		// -1 means endless loops; Yoyo moves the hand to endPosition and back until it is killed.
		sequence2.SetLoops (-1, LoopType.Yoyo);
		// Runs on unscaled time, so the hand keeps moving while the game's time scale is slowed or
		// stopped.
		sequence2.SetUpdate (true);
		sequence2.Append(DOTween.To (() => { return transform.localPosition; }, x => { transform.localPosition = x; }, endPosition, 1f).SetEase(Ease.InOutQuad));
		sequence2.Play ();
	}

  public void HideHandAnimation() {
    sequence2.Kill();
    DOTween.To(()=> { return sprite.color; }, x=> { sprite.color = x; }, new Color(1, 1, 1, 0), 0.5f).OnComplete(FadeFinished).Play();
  }

  void FadeFinished() {
    QuickPool.ObjectsPool.Despawn(gameObject);
  }
  
}

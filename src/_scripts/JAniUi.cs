using UnityEngine;
using System;

//UI 애니메이션 (LeanTween)
public static class JAniUi {

	//_pos 에 놓고 _startScale 배 크기에서 원래 크기로 _time 동안 튀어 들어옴
	public static void PopIn(RectTransform _rt, Vector2 _pos, float _time, float _startScale) {
		GameObject go = _rt.gameObject;
		LeanTween.cancel(go);
		CanvasGroup cg = GetCanvasGroup(_rt);
		cg.alpha = 1;
		_rt.anchoredPosition = _pos;
		_rt.localScale = Vector3.one * _startScale;
		LeanTween.scale(go, Vector3.one, _time).setEase(LeanTweenType.easeOutQuint);
	}

	//_delay 뒤 _time 동안 _pos 로 움직이며 사라짐, 끝나면 _onComplete
	public static void FadeOut(RectTransform _rt, Vector2 _pos, float _time, float _delay, Action _onComplete) {
		GameObject go = _rt.gameObject;
		CanvasGroup cg = GetCanvasGroup(_rt);
		Vector2 startPos = _rt.anchoredPosition;
		LeanTween.value(go, t => {
			cg.alpha = 1 - t;
			_rt.anchoredPosition = Vector2.Lerp(startPos, _pos, t);
		}, 0, 1, _time).setDelay(_delay);
		LeanTween.delayedCall(go, _delay + _time, () => {
			if (_onComplete != null) {
				_onComplete();
			}
		});
	}

	static CanvasGroup GetCanvasGroup(RectTransform _rt) {
		CanvasGroup cg = _rt.GetComponent<CanvasGroup>();
		if (!cg) {
			cg = _rt.gameObject.AddComponent<CanvasGroup>();
		}
		return cg;
	}
}

/*
 * Static helpers: extension methods that parent a GameObject with a given local pose, list cleanup
 * that destroys the GameObject behind each component, number formatting, a recursive tag change,
 * and terms and sums of arithmetic and geometric sequences. None of them keeps state between
 * calls.
 */
using UnityEngine;
using System.Collections.Generic;

public static class JMethod {

	//_parent 아래에 붙이고 local 위치, 각도, 크기를 지정
	public static Transform AttachTo(this GameObject _go, Transform _parent, Vector3 _lPos, Vector3 _lAng, Vector3 _lScale) {
		Transform tr = _go.transform;
		// false keeps the local values instead of the world pose; they are overwritten just below.
		tr.SetParent(_parent, false);
		tr.localPosition = _lPos;
		tr.localRotation = Quaternion.Euler(_lAng);
		tr.localScale = _lScale;
		return tr;
	}

	public static Transform AttachTo(this GameObject _go, Transform _parent) {
		return _go.AttachTo(_parent, Vector3.zero, Vector3.zero, Vector3.one);
	}

	//UI: RectTransform이면 anchoredPosition, 아니면 localPosition
	public static Transform AttachTo(this GameObject _go, Transform _parent, Vector2 _pos) {
		Transform tr = _go.AttachTo(_parent, Vector3.zero, Vector3.zero, Vector3.one);
		RectTransform rt = tr as RectTransform;
		if (rt) {
			// Only the 2D anchoredPosition is set; rotation and scale stay at zero and one.
			rt.anchoredPosition = _pos;
		}
		else {
			tr.localPosition = _pos;
		}
		return tr;
	}

	//각 원소의 GameObject를 파괴하고 리스트를 비움
	public static void DestroyAndClear<T>(List<T> _list) where T : Object {
		for (int i = 0; i < _list.Count; i++) {
			// Destroyed or null entries are skipped, but Clear still removes them.
			if (!_list[i]) continue;
			Component comp = _list[i] as Component;
			Object.Destroy(comp ? comp.gameObject : (Object)_list[i]);
		}
		_list.Clear();
	}

	public static string Tostr(float _f) {
		// At most two decimals and no trailing zeros: 1.5f gives "1.5" and 2f gives "2".
		return _f.ToString("0.##");
	}

	public static void ChangeTagsRecursively(Transform _tr, string _tag) {
		_tr.gameObject.tag = _tag;
		for (int i = 0; i < _tr.childCount; i++) {
			ChangeTagsRecursively(_tr.GetChild(i), _tag);
		}
	}

	//n번째 항 (n = 1 이면 _a)
	public static float GetArithmeticSequence(float _a, float _d, int _n) {
		return _a + _d * (_n - 1);
	}

	//n번째 항 (n = 1 이면 _a)
	public static float GetGeometricSequence(float _a, float _r, int _n) {
		return _a * Mathf.Pow(_r, _n - 1);
	}

	//첫 항부터 n번째 항까지의 합
	public static float GetGeometricSequenceSum(float _a, float _r, int _n) {
		// An _r of 1 would divide by zero, so the sum is _n copies of _a. Example with _a 2, _r 3,
		// _n 3: 2 × (27 − 1) / 2 = 26 = 2 + 6 + 18.
		if (_r == 1f) {
			return _a * _n;
		}
		return _a * (Mathf.Pow(_r, _n) - 1f) / (_r - 1f);
	}
}

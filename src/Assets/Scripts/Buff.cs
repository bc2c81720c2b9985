using UnityEngine;
using System;
using System.Collections;

//BuffManager.buffRs의 원본을 Clone 해서 대상에 적용. 적용된 개체가 효과와 해제를 모두 담당
[Serializable]
public class Buff : ICloneable {
	//바뀌는 스탯
	public StatType statType;
	//버프 레벨당 스탯 변화량
	public float valPerLv;
	//지속 시간(초). 0 이면 Cancle 될 때까지
	public float duration;

	PawnSimple2D target;
	StatS stat;
	float delta;
	Coroutine routine;

	public object Clone() {
		return MemberwiseClone();
	}

	public void Apply(PhotonPlayer _from, PawnSimple2D _target, BuffR _r, int _lv) {
		target = _target;
		stat = StatStatic.Get(target.s.statSs, statType);
		if (stat != null) {
			delta = valPerLv * _lv;
			stat.c += delta;
		}
		target.buffs.Add(this);
		if (duration > 0) {
			routine = target.StartCoroutine(IEnum_cancleAfter(duration));
		}
	}

	IEnumerator IEnum_cancleAfter(float _duration) {
		yield return new WaitForSeconds(_duration);
		routine = null;
		Cancle();
	}

	public void Cancle() {
		//이미 해제됨
		if (!target.buffs.Remove(this)) { return; }

		if (routine != null) {
			target.StopCoroutine(routine);
			routine = null;
		}
		if (stat != null) {
			stat.c -= delta;
		}
	}
}

using System;

//SlotItemS.datas 에 담기는 값 (버튼 번호, 수량, 탄창 속 탄 수, 키 코드)
[Serializable]
public class ActorData {
	public enum Type {
		BtnIdx,
		Quantity,
		AmmoInMag,
		Keycode
	}

	public Type type;
	public float val;
}

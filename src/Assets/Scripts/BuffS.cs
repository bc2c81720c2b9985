using System;

//버프 종류와 레벨 (DmgInfo.buffType, buffLv 처럼)
[Serializable]
public class BuffS {
	public BuffType type;
	public int lv;
}

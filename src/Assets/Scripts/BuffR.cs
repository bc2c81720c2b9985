using System;

//버프 원본 (BuffManager.buffRs)
[Serializable]
public class BuffR {
	public Buff buff;
}

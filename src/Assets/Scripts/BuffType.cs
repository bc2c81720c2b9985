//버프 종류 (BuffManager.buffRs의 키, DmgInfo.buffType)
public enum BuffType {
	None
}

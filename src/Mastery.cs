//숙련 분야 (MasteryManager.masteries의 MasteryInfo.mastery)
public enum Mastery {
}

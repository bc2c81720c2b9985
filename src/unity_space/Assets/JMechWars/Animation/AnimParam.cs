//Animator 파라미터 이름
public static class AnimParam {
	//2D 폰의 type 값
	public enum Type2 {
		/// <summary>
		/// Cast to int, None is 0 and GuardOn is 1.
		/// </summary>
		None,
		GuardOn
	}

	/// <summary>
	/// Each string must match an Animator controller parameter name exactly, case included.
	/// </summary>
	public static string type = "type";
	public static string checkType = "checkType";
	public static string moveX = "moveX";
	public static string moveY = "moveY";
	public static string posY = "posY";
	public static string tJump = "tJump";
	public static string spineLookFactor = "spineLookFactor";
	public static string angY = "angY";
	public static string headPosY = "headPosY";
}

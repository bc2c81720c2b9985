//사용자 설정 (User.S.preferences의 키)
public class Preference {
	public enum Type {
	}
}

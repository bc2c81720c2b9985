//언어
public enum Locale {
	En,
	Ko
}

using System;

//언어별 텍스트. 현재 언어(locale)의 텍스트를 돌려줌
public static class JLang {

	[Serializable]
	public class Data {
		public string en, ko;

		public Data() {
		}
		public Data(string _en, string _ko) {
			en = _en;
			ko = _ko;
		}
	}

	//긴 글 (설명 등)
	[Serializable]
	public class LongData : Data {
		public LongData() {
		}
		public LongData(string _en, string _ko) : base(_en, _ko) {
		}
	}

	//현재 언어. 기본 영어
	public static Locale locale = Locale.En;

	public static string Get(string _en, string _ko) {
		switch (locale) {
			case Locale.Ko:
				return _ko;
			default:
				return _en;
		}
	}

	public static string Get(Data _data) {
		return Get(_data.en, _data.ko);
	}

	public static string ToStr(this Data _data) {
		return Get(_data);
	}
}

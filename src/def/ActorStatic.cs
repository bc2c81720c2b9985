/*
 * Extension lookup: first ActorData of the given type, else null (also for a null list).
 */
using System.Collections.Generic;

public static class ActorStatic {
	//해당 종류의 data, 없으면 null
	public static ActorData Get(this List<ActorData> _datas, ActorData.Type _type) {
		if (_datas != null) {
			return _datas.Find(x => x.type == _type);
		}
		else {
			return null;
		}
	}
}

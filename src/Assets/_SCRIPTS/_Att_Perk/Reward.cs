using System;
using System.Collections.Generic;

[Serializable]
public class Resistance {
	public float fire, cold, electric, poison;
}
[Serializable]
public class Reward {
	public enum Type {
		Gold, Exp, Reputaiton, Pickup, Relation
	}
	/// <summary>
	/// Gold and experience are floats, so fractional amounts are allowed.
	/// </summary>
	public float gold;
	public float exp;
	/// <summary>
	/// Items, reputations and relations are lists, so one reward can carry several of each.
	/// </summary>
	public List<ThingInfo> thingInfos;
	public List<Reputation> reputations;
	public List<Relation> relations;

	public bool SendTo(Pawn _reciever)
	{
		return true;
	}

	public bool HasElement() {
		return true;
	}
}

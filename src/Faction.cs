//진영. ToString()은 태그 이름으로도 쓰임
public enum Faction {
	/// <summary>
	/// Cast to int for the factionIdx player property, so the member order must match on all
	/// clients.
	/// </summary>
	Alliance,
	Resistance,
	Hostile,
	Friendly
}

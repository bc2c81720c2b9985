using UnityEngine;
using System.Collections.Generic;
using FullInspector;

/// <summary>
/// 스테이지 정보.
/// Resources의 프리펩으로는 로딩화면(제목, 설명, 광고, 사운드)과 게임룸 정보를, 
/// 매치씬의 오브젝트(Stage.ins)로는 모드, 진영별 스폰 위치, 배경 카메라를 준다.
/// </summary>
public class Stage : BaseBehavior<FullSerializerSerializer>
{
	public enum Mode
	{
		Single,
		Lobby,
		FlightTest,
		DeathMatch,
		TeamDeathMatch
	}

	[System.Serializable]
	public class AdInfo
	{
		public enum AdOnStart
		{
			None,
			GoogleInterstisial,
			GoogleVideo
		}

		public enum BannerMode
		{
			None,
			Always,
			OnlyInven
		}

		public AdOnStart adOnStart;
		public BannerMode bannerMode;
	}

	public static Stage ins;

	// Resources 경로. (path + "_stageGo" 는 스테이지의 배경 오브젝트)
	public string path;
	public string sceneName;
	public JLang.Data title;
	public JLang.Data description;

	public Mode mode;
	public AdInfo adInfo;

	public AudioClip aClip_bgm;
	public AudioClip aClip_ambient;

	// 플레이어가 스폰되기 전까지 보여주는 카메라.
	public Camera bgCam;

	// 비어 있으면 모든 타입의 Thing을 사용할 수 있다.
	public List<Thing.Type> allowedThingTypes;

	// 진영별 스폰 위치들.
	public Dictionary<Faction, List<Transform>> spawnRoots;

	protected override void Awake()
	{
		base.Awake();
		// The most recently woken Stage becomes Stage.ins, so a second instance in a scene
		// replaces the first.
		ins = this;
	}

	/// <summary>
	/// Throws if the faction has no entry or its list is empty. The int overload of Random.Range
	/// excludes the maximum, so every root in the list can be picked.
	/// </summary>
	public Transform GetSpawnRoot(Faction _faction)
	{
		List<Transform> roots = spawnRoots[_faction];
		return roots[Random.Range(0, roots.Count)];
	}
}

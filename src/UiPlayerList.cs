/*
 * Shows and hides a player list panel and rebuilds its rows each time the panel is turned on.
 * Every row is a fresh copy of the row prefab, made for one Pawn in the scene whose
 * isExposeInPlayerList is set. The rows of the last build are passed to JMethod.DestroyAndClear
 * first. The info text changes only through UpdateInfoText.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 플레이어 목록. (Esc) 목록에 보이는 폰마다 한 줄 (UiPlayerLi).
/// </summary>
public class UiPlayerList : MonoBehaviour
{
	public static UiPlayerList ins;

	[SerializeField]
	GameObject root;
	[SerializeField]
	Text txt_info;
	[SerializeField]
	Transform root_uiPlayerLis;
	[SerializeField]
	UiPlayerLi p_uiPlayerLi;

	List<UiPlayerLi> uiPlayerLis = new List<UiPlayerLi>();

	void Awake()
	{
		ins = this;
	}

	public void Toggle()
	{
		Toggle(!root.activeSelf);
	}

	public void Toggle(bool _isOn)
	{
		root.SetActive(_isOn);
		if (_isOn)
			UpdateList();
	}

	public void UpdateInfoText(string _txt)
	{
		txt_info.text = _txt;
	}

	void UpdateList()
	{
		JMethod.DestroyAndClear(uiPlayerLis);

		// Rows are sorted by the faction's integer value, so they group in enum order; pawns in
		// the same faction keep the order FindObjectsOfType gave.
		var pawns = FindObjectsOfType<Pawn>().Where(x => x.isExposeInPlayerList).OrderBy(x => (int)x.faction).ToList();
		for (int i = 0; i < pawns.Count; i++)
		{
			var uiPlayerLi = Instantiate(p_uiPlayerLi);
			uiPlayerLi.gameObject.AttachTo(root_uiPlayerLis, Vector3.zero, Vector3.zero, Vector3.one);
			uiPlayerLi.UpdateUi(pawns[i]);
			uiPlayerLis.Add(uiPlayerLi);
		}
	}
}

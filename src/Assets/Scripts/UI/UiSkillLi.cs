/*
 * Shows one item's skill sockets as a row of UiSkillLiSlot. Init sets si first, because the slots
 * read it through this parent. It then clears every slot and, for each non-empty socketed path,
 * finds the owner Pawn's skill with that path and places it in the slot of the same index. A null
 * item shows the empty-slot label instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiSkillLi : MonoBehaviour
{
	public Text txt_thingName;
	public Text txt_thingLv;
	public Text txt_thingType;
	[SerializeField] Image img_icon;
	public List<UiSkillLiSlot> slots;
	[HideInInspector]
	public UiSkillLiSlot selectedSlot;
	[HideInInspector]
	public SlotItem si;
	public void Init(SlotItem _si)
	{
		si = _si;
		for (int ii = 0; ii < slots.Count; ii++)
		{
			// Clearing first leaves slots beyond the item's sockets, or with unknown paths, empty.
			slots[ii].Init(null, ii);
		}

		if (si != null)
		{
			img_icon.sprite = _si.icon;
			txt_thingName.text = JLang.ToStr(si.fullName);
			txt_thingLv.text = string.Empty;
			txt_thingType.text = "타입";

			for (int ii = 0; ii < _si.s.socketeds.Count; ii++)
			{
				string socketed = si.s.socketeds[ii];
				if (socketed != string.Empty)
				{
					// Matched by path. If no skill matches, the slot stays empty. The slot's Init
					// also writes the path back into socketeds and may update the shortcut slots.
					SlotItemS skillS = ((Pawn)_si.s.owner).s.skillSs.Find(x => x.path == socketed);
					if (skillS != null)
					{
						slots[ii].Init(skillS, ii);
					}
				}
			}
		}
		else
		{
			txt_thingName.text = JLang.Get("Empty Slot", "빈 슬롯");
			txt_thingLv.text = string.Empty;
			txt_thingType.text = string.Empty;
		}
	}
}

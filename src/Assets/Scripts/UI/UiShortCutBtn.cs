/*
 * Drives one shortcut button for a Slot. Init fills the icon, name, selection mark, cooldown
 * overlay, disabled overlay and ammo sources from the slot item's stats and data, and registers
 * the button with the item through SetShortcutBtn. Update runs every 0.1 s, counts the cooldown
 * down and redraws the fill and the ammo or quantity text. When the slot or its item is null, Init
 * hides every element and disables the component, so Update stops running.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class UiShortCutBtn : MonoBehaviour
{
	[SerializeField] Image img_icon;
	[HideInInspector]
	public SlotItem slotItem;
	[SerializeField] Image img_coolTime;
	[SerializeField] Image img_disable;
	[SerializeField] Image[] img_selectedMarks;
	[SerializeField] Text txt_name;
	[SerializeField] Text txt_ammo;
	[HideInInspector]
	public Slot slot;
	/// <summary>
	/// Cached by Init: c is the remaining cooldown that Update lowers, m is the maximum used for
	/// the fill ratio.
	/// </summary>
	StatS coolTime;
	StatS magCapa;
	ActorData ammoInMag;
	ActorData ammoQuantity;
	ActorData quantity;
	/// <summary>
	/// Reciprocal of the maximum cooldown, so c * coolTimeModiR gives a 0..1 fill; with m = 5 and c
	/// = 2.5 the fill is 0.5.
	/// </summary>
	float coolTimeModiR;
	/// <summary>
	/// Frame time accumulated so Update only does work once it reaches 0.1 s.
	/// </summary>
	float t;
	Thing slotItemThing;
	/// <summary>
	/// Reused each tick to build the "inMag/total" text.
	/// </summary>
	StringBuilder sb_ammo = new StringBuilder();
	public void Init(Slot _slot)
	{
		slot = _slot;
		if (_slot == null || _slot.slotItem == null)
		{
			img_icon.gameObject.SetActive(false);
			img_coolTime.gameObject.SetActive(false);
			img_disable.gameObject.SetActive(false);
			txt_name.gameObject.SetActive(false);
			txt_ammo.gameObject.SetActive(false);
			ToggleSelectMark(-1);
			slotItem = null;
			// Turning the component off stops Update, which reads slotItem and the cached stats.
			enabled = false;
			return;
		}
		enabled = true;

		slotItem = _slot.slotItem;
		img_icon.sprite = slotItem.icon;
		txt_name.text = JLang.ToStr(slotItem.fullName);
		img_icon.gameObject.SetActive(true);
		txt_name.gameObject.SetActive(true);
		if (slotItem is Thing)
		{
			slotItemThing = (Thing)slotItem;
		}
		else
		{
			slotItemThing = null;
		}

		// Read by Update for the Grenade and Food text.
		quantity = ActorStatic.Get(slotItem.s.datas, ActorData.Type.Quantity);

		slotItem.SetShortcutBtn(this);

		// Selected Mark
		for (int ii = 0; ii < img_selectedMarks.Length; ii++)
		{
			img_selectedMarks[ii].gameObject.SetActive(false);
		}
		// BtnIdx data picks which selection mark is shown, truncated to int.
		if (ActorStatic.Get(slotItem.s.datas, ActorData.Type.BtnIdx) != null)
		{
			ToggleSelectMark((int)ActorStatic.Get(slotItem.s.datas, ActorData.Type.BtnIdx).val);
		}
		else
		{
			ToggleSelectMark(-1);
		}

		// CoolTime
		coolTime = StatStatic.Get(slotItem.s.stats, StatType.CoolTime);
		if (coolTime != null)
		{
			// m is reset to r.i on every Init, and the reciprocal is taken after that.
			coolTime.m = coolTime.r.i;
			coolTimeModiR = 1 / coolTime.m;
		}
		img_coolTime.gameObject.SetActive(coolTime != null);

		ammoInMag = null;
		ammoQuantity = null;
		// Ammo sources are set only for weapons that have ammoS; otherwise both stay null and
		// Update writes no ammo text.
		if (slotItem is WeaponBase)
		{
			WeaponBase wb = (WeaponBase)slotItem;
			if (wb.ammoS != null)
			{
				ammoQuantity = ActorStatic.Get(wb.ammoS.datas, ActorData.Type.Quantity);
				ammoInMag = ActorStatic.Get(wb.s.datas, ActorData.Type.AmmoInMag);
			}
		}

		if (!slotItem.s.canUse)
		{
			img_disable.gameObject.SetActive(true);
		}
		else
		{
			img_disable.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows only the mark at _btnIdx; -1 or any out-of-range index hides them all.
	/// </summary>
	public void ToggleSelectMark(int _btnIdx)
	{
		for (int ii = 0; ii < img_selectedMarks.Length; ii++)
		{
			img_selectedMarks[ii].gameObject.SetActive(ii == _btnIdx);
		}
	}

	void Update()
	{
		t += Time.deltaTime;
		// Any overshoot past 0.1 is dropped. With 0.06 s frames, t reaches 0.12 before resetting,
		// so 0.1 of cooldown is taken off per 0.12 s.
		if (t < 0.1f)
		{
			return;
		}
		t = 0;

		// Thing items lower their own cooldown here; other items only redraw the fill from c
		// without changing it.
		if (slotItemThing)
		{
			switch (slotItemThing.type)
			{
				case Thing.Type.Grenade:
					txt_ammo.text = "∞ " + quantity.val.ToString();
					break;
				case Thing.Type.Food:
					// Lowers c while it is zero or above.
					if (coolTime.c >= 0)
					{ coolTime.c -= 0.1f; }
					img_coolTime.fillAmount = coolTime.c * coolTimeModiR;
					txt_ammo.text = quantity.val.ToString();
					break;
				default:
					// cool time
					if (coolTime != null)
					{
						if (coolTime.c > 0)
						{
							coolTime.c -= 0.1f;
							img_coolTime.fillAmount = coolTime.c * coolTimeModiR;
						}
					}

					// ammo
					if (ammoInMag != null)
					{
						sb_ammo.Length = 0;
						// For example, 12 in the magazine and 90 in reserve shows "12/90".
						sb_ammo.AppendFormat("{0}/{1}", ammoInMag.val, ammoQuantity.val);
						txt_ammo.text = sb_ammo.ToString();
					}
					else if (ammoQuantity != null)
					{
						// A weapon without AmmoInMag data shows only the reserve total.
						txt_ammo.text = ammoQuantity.val.ToString();
					}
					break;
			}
		}
		else if (coolTime != null)
		{
			img_coolTime.fillAmount = coolTime.c * coolTimeModiR;
		}
	} // Update()
}

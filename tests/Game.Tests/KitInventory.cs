using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;

static partial class Kit
{
	public const string RiflePath = "Things/Rifle", BreadPath = "Things/Bread", TentPath = "Things/Tent", DashPath = "Skills/Dash";

	/// <summary>A Thing prefab of type T at Resources path, priced 100 (s.price and stat ref) and the given stat refs.</summary>
	public static T InvItem<T>(string path, Thing.Type type, Slot.Type slotType, params (StatType t, float i)[] statRs) where T : Thing
	{
		var t = Build.Prefab(path).AddComponent<T>();
		t.s.path = path;
		t.s.price.c = 100;
		t.type = type;
		t.slotType = slotType;
		// The display name is the last path segment, e.g. "Things/Rifle" gives "Rifle".
		t.fullName = D(path.Split('/').Last());
		// The Price ref of 100 is always appended after the given refs, so a caller that also
		// passes Price gets two Price entries.
		t.statRs = statRs.Select(s => new StatR { t = s.t, i = s.i }).Append(new StatR { t = StatType.Price, i = 100 }).ToList();
		Engine.AddResource(path, t.gameObject);
		return t;
	}

	public static SlotItemS Priced(SlotItemS s, float price = 100) { s.price.c = price; return s; }

	/// <summary>The local human (slots HandR, WeaponA, Consumable, ActiveSkill ×2, WeaponB; 150 G) in a match with the HUD, UiQuest
	/// and an EventSystem: Hand on button 0, a Rifle (WeaponA, button 1, 2 sockets, Kit.Ammo if registered), 3 Bread (cool time 2) in the inventory,
	/// the Dash skill (for rifles), the given extra items; a Tent (Installable) prefab.</summary>
	public static PawnHuman InventoryHuman(params SlotItemS[] extra)
	{
		Build.PawnHuman(Build.PawnPath, Slot.Type.HandR, Slot.Type.WeaponA, Slot.Type.Consumable, Slot.Type.ActiveSkill, Slot.Type.ActiveSkill, Slot.Type.WeaponB);
		var rifle = Build.WeaponHuman(RiflePath, Thing.Type.ManualRifle, (StatType.Power, 30), (StatType.Condition, 100), (StatType.Price, 100));
		rifle.slotType = Slot.Type.WeaponA;
		rifle.fullName = D("Rifle");
		rifle.icon = Build.Icon("rifle");
		rifle.s.price.c = 100;
		// Stays null unless Kit.Ammo registered "ammo" before this call.
		rifle.ammo = Resources.Load<Ammo>("ammo");
		InvItem<Eatable>(BreadPath, Thing.Type.Food, Slot.Type.Consumable, (StatType.CoolTime, 2));
		var tent = InvItem<Installable>(TentPath, Thing.Type.GroundInstall, Slot.Type.Utility);
		tent.gameObject.AddComponent<Rigidbody>();
		tent.gameObject.AddComponent<BoxCollider>();
		tent.gameObject.AddComponent<Interactable>();
		var dash = Build.Prefab(DashPath).AddComponent<Skill>();
		dash.s.path = DashPath;
		dash.fullName = D("Dash");
		dash.slotType = Slot.Type.ActiveSkill;
		dash.requiredThingTypes.Add(Thing.Type.ManualRifle);
		dash.statRs.Add(new StatR { t = StatType.CoolTime, i = 1 });
		dash.skills = new Skill.Base[] { new Skill.PlayAnimation { ani = "dash" } };
		Engine.AddResource(DashPath, dash.gameObject);

		var rifleS = Priced(Build.ItemS(RiflePath, 1, 1));
		// Two empty entries give the rifle its 2 sockets, both empty.
		rifleS.socketeds.AddRange(new[] { "", "" });
		var ps = Build.HumanS("Bob", new[] { rifleS, Priced(Build.ItemS(BreadPath, 1000, -1, (ActorData.Type.Quantity, 3))) }.Concat(extra).ToArray());
		ps.gold = 150;
		ps.skillSs.Add(Build.ItemS(DashPath, 1000));
		Build.PawnWorld(Stage.Mode.Single, ps);
		Build.UiQuest(GameObject.Find("Canvas_master").transform);
		Build.Go("EventSystem").AddComponent<EventSystem>();
		var pawn = Build.SpawnHuman();
		Engine.Run(1f);
		return pawn;
	}

	/// <summary>
	/// Inactive slot items are searched too; First throws if no slot item has this path.
	/// </summary>
	public static UiSlotItem Usi(string path) { return UiPlayer.ins.r.root.GetComponentsInChildren<UiSlotItem>(true).First(u => u.slotItemS.path == path); }

	/// <summary>A drag onto target (none: dropped on nothing), as the input module sends it; pressing an icon (no Selectable) clears the selection.</summary>
	public static void Drag(Component dragged, GameObject target)
	{
		var go = dragged.gameObject;
		var data = new PointerEventData(EventSystem.current) { pointerDrag = go };
		ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
		// Cleared after pointer-down, as an icon with no Selectable leaves it, so the drop
		// handlers see no selection.
		data.selectedObject = null;
		ExecuteEvents.Execute(go, data, ExecuteEvents.beginDragHandler);
		ExecuteEvents.Execute(go, data, ExecuteEvents.dragHandler);
		// ExecuteHierarchy walks up from target to the first drop handler, so target may be a
		// child of the slot.
		if (target) ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.dropHandler);
		// End-drag is always sent, even when dropped on nothing.
		ExecuteEvents.Execute(go, data, ExecuteEvents.endDragHandler);
		// One engine step so work queued by the handlers has run before the test checks.
		Engine.Step();
	}
}

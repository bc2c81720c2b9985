/*
 * Pawn selection screen over a 2D grid. Toggle(true) hides chat, instantiates every PawnSimple2D
 * prefab from Resources, records whether the user owns each, and selects the current pawn;
 * Toggle(false) destroys them. Update scrolls on drags and picks pawns on short taps. The detail
 * panel then offers select or buy from the ownership flag. Selecting moves the pawn to the front
 * of the user's list and spawns it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;
using UnityEngine.SceneManagement;


public class PawnSelector_2d : MonoBehaviour
{
	[SerializeField]
	private bool canSelectAllPawns;

	/// <summary>
	/// Each instantiated pawn mapped to whether the user owns it; it holds entries only while the
	/// screen is open.
	/// </summary>
	Dictionary<PawnSimple2D, bool> pawnInss = new Dictionary<PawnSimple2D, bool> ();

	[System.Serializable]
	public class R
	{
		public Text txt_name;
		public Text txt_descritpon;
		public Text txt_info0;
		public Text txt_info1;
		public Text txt_price;
		public ScrollRect sc_info1;
		public Transform tr_selectMark;
		public Transform pawnsRoot;
		public Button btn_select;
		public Button btn_buy;
		public GameObject go_comingSoon;
	}
	[SerializeField]
	R r;
	List<PawnSimple2D> pawns;

	Transform camTr;

	PawnSimple2D selectedPawn;

	Vector2 pawnsRootPosYLimit;

	float clickedTime;
	Vector3 mouseClickPos;
	Vector3 pos;
	bool isOnScroll;
	float scrollPosX;

	void Awake()
	{
		// Presses left of 54% of the screen width count as scrolling; on a 1920-pixel screen that
		// is x < 1036.8.
		scrollPosX = Screen.width * 0.54f;
	}
	void Update()
	{
		// Returns while the pointer is over UI, so button presses neither scroll nor pick pawns.
		if (EventSystem.current.IsPointerOverGameObject ()) {
			return;
		}
		
		if (Input.GetMouseButtonDown (0)) {
			clickedTime = Time.time;
			mouseClickPos = Input.mousePosition;
			pos = r.pawnsRoot.localPosition;

			isOnScroll = mouseClickPos.x < scrollPosX;
		}
		if (Input.GetMouseButton (0) && isOnScroll) {
			
			// Dragging 100 pixels moves the root by 2 units, clamped to the limits set in
			// CreatePawnList.
			float moveDir = (Input.mousePosition.y - mouseClickPos.y) * .02f;
			r.pawnsRoot.localPosition = new Vector3 (pos.x, Mathf.Clamp (pos.y + moveDir, pawnsRootPosYLimit.x, pawnsRootPosYLimit.y), pos.z);

		}
		if (Input.GetMouseButtonUp (0)) {
			// A release within 0.2 seconds counts as a tap, and the 0.5-radius circle cast at the
			// pointer hits only layer 12.
			if (Time.time - clickedTime < 0.2f && isOnScroll) {
				RaycastHit2D hit = Physics2D.CircleCast (Camera.main.ScreenToWorldPoint (Input.mousePosition), 0.5f, Vector2.zero, 1000f, 1 << 12);
				if (hit.collider != null) {
					
					UpdatePawnDetailUi (hit.collider.GetComponent<PawnSimple2D> ());
				}
			}
		}
	}
	public void Toggle(bool _isOn)
	{
		gameObject.SetActive (_isOn);
		if (_isOn) {
			ChatManager.ins.gameObject.SetActive (false);
			CreatePawnList ();
			PawnSimple2D initSelectedPawn = null;
			// Index 0 of the user's pawn list is the current pawn. If no instance matches its
			// path, initSelectedPawn stays null and the update does nothing.
			string pawnPath = User.ins.s.pawns [0].path;
			foreach (var item in pawnInss) {
				if (item.Key.s.path == pawnPath) {
					initSelectedPawn = item.Key;
					break;
				}
			}
			LeanTween.delayedCall (0.05f, () => {
				UpdatePawnDetailUi (initSelectedPawn);
			});
		} else {
			ChatManager.ins.gameObject.SetActive (true);
			foreach (var item in pawnInss) {
				Destroy (item.Key.gameObject);
			}
			pawnInss.Clear ();
		}
	}
	void CreatePawnList()
	{
		// Rows of five sorted by idx: index 7 lands in row 1, column 2, at (-8.5 + 2 × 2, 2 - 1 ×
		// 2) = (-4.5, 0).
		Vector2 startPos = new Vector2 (-8.5f, 2f);
		Vector2 xyDistance = new Vector2 (2f, 2f);
		pawns = Resources.LoadAll<PawnSimple2D> (string.Empty).ToList ();
		pawns = pawns.OrderBy (x => x.idx).ToList ();

		for (int i = 0; i < pawns.Count; i++) {
			PawnSimple2D ins = Instantiate (pawns [i]);
			int stage = i / 5;
			int cellPos = i % 5;
			ins.transform.SetParent (r.pawnsRoot);
			ins.transform.localPosition = 
				new Vector3 (
					startPos.x + cellPos * xyDistance.x,
					startPos.y - stage * xyDistance.y,
					0f);
			ins.transform.localScale = Vector3.one * 2f;

			bool isUserHasPawn = User.ins.s.pawns.Exists (x => x.path == ins.s.path);

			// Pawns the user lacks are tinted black with fewer than three statRs, dark gray
			// otherwise.
			if (!isUserHasPawn) {
				if (ins.statRs == null || ins.statRs.Count < 3) {
					ins.SetColor (Color.black);
				} else {
					ins.SetColor (new Color (.2f, .2f, .2f, 1));
				}
			}
			pawnInss.Add (ins, isUserHasPawn);
		}
		// Integer division sets the scroll range: 12 pawns allow y from 0 to 2 × 0.75 = 1.5.
		pawnsRootPosYLimit = new Vector2 (0f, pawns.Count / 5 * 0.75f);
	}
	bool IsUserHasPawn(string _pawnPath)
	{
		
		return false;
	}
	void UpdatePawnDetailUi(PawnSimple2D _pawn)
	{
		if (_pawn == null) {
			return;
		}
		r.tr_selectMark.position = _pawn.tr.position + Vector3.up * .9f;

		// A pawn without stat data shows the coming-soon panel and returns before selectedPawn or
		// the buttons change.
		bool isComingSoon = _pawn == null || _pawn.s.statSs == null;
		if (isComingSoon) {
			r.txt_name.text = "???";
			r.go_comingSoon.SetActive (true);
			return;
		}
		r.go_comingSoon.SetActive (false);

		selectedPawn = _pawn;
		r.txt_name.text = JLang.ToStr (_pawn.fullName);
		r.txt_descritpon.text = JLang.ToStr (_pawn.description);

		string info = string.Empty;
		for (int i = 0; i < _pawn.s.statSs.Count; i++) {
			StatS statS = _pawn.s.statSs [i];
			if (i == 0) {
				info += statS.GetStatString ();
			} else {
				info += "\n" + statS.GetStatString ();
			}
		}
		r.txt_info0.text = info;

		if (_pawn.skills != null) {
			info = string.Empty;
			// Each skill adds a gold title, an optional description, and a line per StatR with its
			// title and i value. The leading and trailing newlines leave a blank line between
			// skills.
			for (int i = 0; i < _pawn.skills.Count; i++) {
				if (i != 0) {
					info += "\n";
				}
				PawnSimple2D.Skill skill = _pawn.skills [i];
				info += "<size=20><color=#FFC400>" + JLang.ToStr (skill.title) + "</color></size>";
				string desc = JLang.ToStr (skill.description);
				if (desc != null && desc != string.Empty) {
					info += "\n<size=15><color=#FFEBC3>" + desc + "</color></size>";
				}
				for (int j = 0; j < skill.statRs.Count; j++) {
					StatR statR = skill.statRs [j];
					var dataRef = statR.t.GetRef ();
					info += "\n<size=16><color=#B8B8B8> - " + JLang.ToStr(dataRef.title) + " : " + statR.i + "</color></size>";
				}
				if (i != _pawn.skills.Count - 1) {
					info += "\n";
				}
			}
			r.txt_info1.text = info;
		} else {
			r.txt_info1.text = string.Empty;
		}

		LeanTween.delayedCall (.05f, () => {
			r.sc_info1.verticalNormalizedPosition = 1f;
		});

		// The buy label shows the c value of the Price stat.
		if (pawnInss [_pawn]) {
			r.btn_select.gameObject.SetActive (true);
			r.btn_buy.gameObject.SetActive (false);
		} else {
			r.btn_select.gameObject.SetActive (false);
			r.btn_buy.gameObject.SetActive (true);
			r.txt_price.text = JLang.Get("Buy", "구입") + " (" + _pawn.s.statSs.Get (StatType.Price).c + "G)";
		}
	}
	public void OnClick_select()
	{
		PawnS pawnS = User.ins.s.pawns.Find (x => x.path == selectedPawn.s.path);
		User.ins.s.pawns.Remove (pawnS);
		User.ins.s.pawns.Insert (0, pawnS);

		Toggle (false);

		// Death-match stages always spawn as Hostile; other modes ask GameManager for the team
		// faction.
		switch (Stage.ins.mode) {
		case Stage.Mode.DeathMatch:
			GameManager.ins.SpawnCtrl (Faction.Hostile);
			break;
		default:
			Faction faction = GameManager.ins.GetTeamFactionToSpawn ();
			GameManager.ins.SpawnCtrl (faction);
			break;
		}
	}
	public void OnClick_buy()
	{
		StatS price = selectedPawn.s.statSs.Get (StatType.Price);
		if (price != null) {
			TryTransaction (price.c);
		}
	}
	/// <summary>
	/// Returns true when gold covers the price, with an equal amount counting, and opens a popup
	/// where the purchase happens only on yes. With 500 gold and a price of 500, buying leaves 0.
	/// Otherwise it shows an error toast and returns false.
	/// </summary>
	public bool TryTransaction(float _price)
	{
		if (_price <= User.ins.csd.gold) {
			Jui.ins.ShowPopupYesNo (
				JLang.Get(
					"It will cost " + _price.ToString("N0") + "G. Do you want to buy?",
					_price.ToString("N0") + "G가 소모됩니다. 계속 진행하시겠습니까?"
				)
				, () => {
					// Charges the gold, adds a duplicate of the pawn data and saves, then marks
					// the instance owned, untints it and refreshes the panel and gold display.
					User.ins.csd.gold -= _price;
					User.ins.s.pawns.Add (selectedPawn.s.Duplicate());
					User.ins.SaveAllAndSync();
				pawnInss[selectedPawn] = true;
				selectedPawn.SetColor (Color.white);
				UpdatePawnDetailUi (selectedPawn);
					UiGold.ins.UpdateUI(User.ins.csd.gold);
				} 
			, () => {
				print ("구매취소");
				});
			return true;
		} else {
			Jui.ins.ShowToast (Jui.Type.Error, JLang.Get("Not enough gold.", "소지금이 부족합니다."));

			return false;
		}
	}
}

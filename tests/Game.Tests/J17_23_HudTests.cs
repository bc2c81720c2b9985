/*
 * Exercises the game's HUD and UI widgets on a simulated engine. Each test resets the Engine,
 * builds a small scene with the Build helpers, advances time with Engine.Step or Engine.Run, and
 * then checks widget state, logs and callbacks. The run times are picked just before or just after
 * each delay or animation is due to end, so changing a duration in a widget shows up here as a
 * failed assertion. LockOnMark.lockedOnActor and uiMark_enemies are static, so they keep their
 * values between tests, and the tests that use them clear them first. Most tests finish by
 * requiring Engine.exceptions to be empty, which makes any error thrown during an update fail the
 * test.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class HudTests
{
	/// <summary>
	/// Ride stub that records every control call as text in log, so a test can compare the whole
	/// sequence of calls with a single string. Each entry ends with ';', and J17 counts these to
	/// prove that nothing further was forwarded.
	/// </summary>
	class SpyRide : Ride
	{
		public string log = "";
		void L(string s) { log += s + ";"; }
		/// <summary>
		/// Logs the slot, the state, the actor's name or '-' when there is none (Unity's bool
		/// conversion is false for null), and the option. It returns null, so no slot item is
		/// produced.
		/// </summary>
		public override SlotItem ToggleBtnSlotItem(int i, bool on, Actor a = null, int opt = 0) { L("btn" + i + " " + on + " " + (a ? a.name : "-") + " " + opt); return null; }
		public override void ToggleAccel(bool on) { L("accel " + on); }
		public override void ToggleDecel(bool on) { L("decel " + on); }
		public override void ToggleBoost(bool on) { L("boost " + on); }
		public override void ToggleSprint(bool on) { L("sprint " + on); }
		public override void ToggleCrouch(bool on) { L("crouch " + on); }
		public override void Evade() { L("evade"); }
		public override void Dash() { L("dash"); }
		public override void Jump() { L("jump"); }
		public override void Reload() { L("reload"); }
		public override void GetOut() { L("getOut"); }
	}

	/// <summary>
	/// Fires the same thirteen HUD inputs in a fixed order: three slot toggles, five movement
	/// toggles and five actions. The expected log string and the count of 13 in J17 both depend on
	/// this order and this count.
	/// </summary>
	static void PressAll(UiControl ui)
	{
		ui.Toggle_btn0_0(true); ui.Toggle_btn0_1(false); ui.Toggle_btn1_0(true);
		ui.Toggle_accel(true); ui.Toggle_decel(false); ui.Toggle_boost(true); ui.Toggle_sprint(true); ui.Toggle_crouch(false);
		ui.Evade(); ui.Dash(); ui.Jump(); ui.Reload(); ui.OnClick_getOut();
	}

	[Fact]
	public void J17_HudForwardsControlsAndFindsInteractables()
	{
		// Reset clears the scene and state left by earlier tests. Offline mode lets the
		// PhotonView-based objects run without a server.
		Engine.Reset();
		PhotonNetwork.offlineMode = true;
		var canvas = Build.Ui("Canvas_master").AddComponent<Canvas>();
		Build.Jui(canvas.transform);
		Build.Go("ACurveManager").AddComponent<ACurveManager>();
		// The ride is built inactive so that its view id, camera, input fields and stats are all
		// in place before SetActive(true) enables its components.
		var go = Build.Go("ride", null, false);
		go.AddComponent<PhotonView>().viewID = 1001;
		var cam = Build.Go("cam", go.transform).AddComponent<Cam>();
		cam.camRoot = cam.camTr = cam.transform;
		cam.cam = cam.gameObject.AddComponent<Camera>();
		var li = go.AddComponent<LocalInput>();
		// Build.Set returns the object it was given, so the three nested calls fill
		// keyboardAndMouse, tpsCam and ctrlUi on the same LocalInput.
		Build.Set(Build.Set(Build.Set(li, "keyboardAndMouse", new JInputKeyboardAndMouse()), "tpsCam", cam), "ctrlUi", Build.UiControl());
		var ride = go.AddComponent<SpyRide>();
		// hp 50/100 and stamina 15/60 give the expected bar fills of 0.5 and 0.25.
		ride.hp = new StatS { c = 50, m = 100 };
		ride.stamina = new StatS { c = 15, m = 60 };
		go.SetActive(true);
		Kit.HudLocalCtrl(ride);
		var rider = Build.Go("rider");
		rider.AddComponent<PhotonView>().viewID = 1002;
		ride.GetIn(rider.AddComponent<PawnHuman>());
		// The crate sits one unit ahead of the ride, with a collider and an Interactable holding
		// one action. The test expects the HUD to offer it through the interact button and to set
		// its emission colour.
		var crate = Build.Go("crate", null, false);
		crate.layer = 20;
		crate.transform.position = Vector3.forward;
		crate.AddComponent<BoxCollider>();
		var rend = crate.AddComponent<MeshRenderer>();
		rend.sharedMaterial = new Material((Shader)null);
		crate.AddComponent<Interactable>().interactions.Add(new Interaction.Action());
		crate.SetActive(true);

		// UiControl.ins is read only after activation, and 0.32s is allowed for the first HUD
		// refresh.
		li.Activate(ride);
		var ui = UiControl.ins;
		Engine.Run(0.32f);
		Assert.Equal(0.5f, ui.r.img_hpBar.fillAmount);
		Assert.Equal(0.25f, ui.r.img_staminaBar.fillAmount);
		Assert.True(ui.r.interactBtn.activeSelf);
		Assert.Equal(new Color(.1f, .2f, 0f), rend.material.GetColor("_EmissionColor"));
		// After hp drops to 25, the bar still shows 0.5 at 0.1s and shows 0.25 (25/100) only by
		// 0.32s, so the hp bar is expected to follow the stat after a delay rather than at once.
		ride.hp.c = 25;
		Engine.Run(0.1f);
		Assert.Equal(0.5f, ui.r.img_hpBar.fillAmount);
		Engine.Run(0.22f);
		Assert.Equal(0.25f, ui.r.img_hpBar.fillAmount);

		// Clicking interact hides the button at once and resets the crate's emission to black. The
		// interaction's log entry 'crate/ride' is expected only after a further run.
		Build.Click(ui.r.interactBtn);
		Assert.False(ui.r.interactBtn.activeSelf);
		Assert.Equal(Color.black, rend.material.GetColor("_EmissionColor"));
		Engine.Run(0.1f);
		Assert.Contains("crate/ride", Engine.logs);
		// Disabling LocalInput must hide the whole HUD, and re-enabling it must show the interact
		// button again.
		li.enabled = false;
		Assert.False(ui.gameObject.activeSelf);
		li.enabled = true;
		Assert.True(ui.r.interactBtn.activeSelf);

		// With an actor locked on, slot presses are expected to carry that actor with option 0.
		// The btn0_1 release is expected as slot 0 with no actor and option 1.
		LockOnMark.lockedOnActor = Build.Go("enemy").AddComponent<Actor>();
		PressAll(ui);
		Assert.Equal("btn0 True enemy 0;btn0 False - 1;btn1 True enemy 0;accel True;decel False;boost True;sprint True;crouch False;evade;dash;jump;reload;getOut;", ride.log);
		// With isEnable false, neither the thirteen inputs nor the interact click may reach the
		// ride, so the ';' count stays at 13.
		ui.isEnable = false;
		PressAll(ui);
		ui.OnClick_interact();
		Assert.Equal(13, ride.log.Count(c => c == ';'));

		// The damage effect leaves the hp bar at 0.25, fades its overlay to alpha 0.45 by 0.2s and
		// hides it by 0.42s. The 1s buff overlay shows its colour at 0.36s and is hidden by 1.02s.
		ui.ApplyDmgEffect();
		Assert.Equal(0.25f, ui.r.img_hpBar.fillAmount);
		Engine.Run(0.2f);
		Assert.Equal(0.45f, ui.r.cr_dmg.GetAlpha(), 3);
		Engine.Run(0.22f);
		Assert.False(ui.r.cr_dmg.gameObject.activeSelf);
		ui.ApplyBuffEffect(new Color(1, 0, 0, 0.5f), 1f);
		Engine.Run(0.36f);
		Assert.Equal(new Color(1, 0, 0, 0.5f), ui.r.cr_buff.GetColor());
		Engine.Run(0.66f);
		Assert.False(ui.r.cr_buff.gameObject.activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>
	/// Builds the actor inactive so that its tag, position, hp 30/60 and the mark's displayed name
	/// are set before SetActive(true) enables its components. hp 30/60 is what gives the 0.5 fill
	/// on the mark's bar in J18.
	/// </summary>
	static Controllable Actor(string name, string tag, Vector3 pos)
	{
		var go = Build.Go(name, null, false);
		go.tag = tag;
		go.transform.position = pos;
		var c = go.AddComponent<Controllable>();
		c.hp = new StatS { c = 30, m = 60 };
		go.AddComponent<UiMarkController>().displayedName = name;
		go.SetActive(true);
		return c;
	}

	/// <summary>
	/// Shared setup for the mark tests. It clears the static lock-on list and target along with the
	/// engine, and places 'me' at the origin with the Alliance tag.
	/// </summary>
	static UiMarkManager Marks(UiMark.Mode mode, out Camera cam, out Controllable me)
	{
		Engine.Reset();
		LockOnMark.uiMark_enemies.Clear();
		LockOnMark.lockedOnActor = null;
		var canvas = Build.Ui("Canvas_master").AddComponent<Canvas>();
		var mm = Build.UiMarks(Build.UiMarkManager(canvas.transform), mode);
		cam = Build.Go("cam").AddComponent<Camera>();
		Kit.HudLocalCtrl(null);
		me = Actor("me", "Alliance", Vector3.zero);
		return mm;
	}

	[Fact]
	public void J18_MarksFollowTargetsByTagAndMode()
	{
		var mm = Marks(UiMark.Mode.Fps, out var cam, out var me);
		var foe = Actor("foe", "Hostile", new Vector3(2, 1, 10));
		var ally = Actor("ally", "Alliance", new Vector3(-2, 0, 10));
		var other = Actor("other", "Resistance", new Vector3(0, 0, -10));
		// Before the local player is known, no marks exist. OnLocalCtrlSpawned then creates marks
		// by tag: none for 'me', Ally for Alliance, and Enemy for both Hostile and Resistance.
		Engine.Step();
		Assert.Null(foe.uiMark);
		GameManager.ins.localCtrl = me;
		mm.OnLocalCtrlSpawned(cam, 10);
		Assert.Null(me.uiMark);
		Assert.Equal(new[] { UiMark.Type.Enemy, UiMark.Type.Ally, UiMark.Type.Enemy }, new[] { foe, ally, other }.Select(c => c.uiMarkCtrl.type));
		Assert.Equal(new[] { foe.uiMark, other.uiMark }, LockOnMark.uiMark_enemies);
		var txt = (Text)Build.Get(foe.uiMark, "txt_targetName");
		Assert.Equal(("foe", Color.red), (txt.text, txt.color));
		Assert.Equal(Color.green, ((Text)Build.Get(ally.uiMark, "txt_targetName")).color);
		// A second spawn call must not add the enemy marks to uiMark_enemies a second time.
		mm.OnLocalCtrlSpawned(cam, 10);
		Assert.Equal(new[] { foe.uiMark, other.uiMark }, LockOnMark.uiMark_enemies);

		// After 0.22s, each mark sits at its target's screen point minus (640, 360). The target
		// behind the camera is parked at y 1000, and the distance text is the plain float ToString
		// of the distance from 'me' at the origin.
		Engine.Run(0.22f);
		var sp = cam.WorldToScreenPoint(foe.transform.position);
		Assert.Equal(new Vector3(sp.x - 640, sp.y - 360, 0), foe.uiMark.transform.localPosition);
		Assert.Equal(0.5f, ((Image)Build.Get(foe.uiMark, "img_hpBar")).fillAmount);
		Assert.Equal(Vector3.Distance(foe.transform.position, Vector3.zero).ToString(), ((Text)Build.Get(foe.uiMark, "txt_distance")).text);
		Assert.Equal(1000f, other.uiMark.transform.localPosition.y);

		// After OnHit, the mark's group stays fully visible for about 1.5s, is near half alpha
		// 0.26s later, and is fully transparent after another 0.26s.
		var cg = foe.uiMark.GetComponentInChildren<CanvasGroup>();
		foe.uiMark.OnHit();
		Engine.Run(1.48f);
		Assert.Equal(1f, cg.alpha);
		Engine.Run(0.26f);
		Assert.InRange(cg.alpha, 0.4f, 0.6f);
		Engine.Run(0.26f);
		Assert.Equal(0f, cg.alpha);

		// Toggling the controller's enabled flag hides and then shows its mark. Destroying the
		// target removes the mark within one short run.
		ally.uiMarkCtrl.enabled = false;
		Assert.False(ally.uiMark.gameObject.activeSelf);
		ally.uiMarkCtrl.enabled = true;
		Assert.True(ally.uiMark.gameObject.activeSelf);
		var mark = foe.uiMark;
		Object.Destroy(foe.gameObject);
		Engine.Run(0.04f);
		Assert.True(mark == null);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J19_LockOnLocksTargetInConeAndLetsGo()
	{
		// Flight mode. 'side' lies off to the left and 'foe' lies straight ahead along +z at 100
		// units, so only foe is expected to enter the lock-on cone.
		var mm = Marks(UiMark.Mode.Flight, out var cam, out var me);
		var side = Actor("side", "Hostile", new Vector3(-100, 0, 0));
		var foe = Actor("foe", "Hostile", new Vector3(0, 0, 100));
		var lm = Build.LockOnMark(mm.transform.parent, cam.transform);
		var txt = (Text)Build.Get(lm, "txt_lockOnInfo");
		Engine.Step();
		// After one step, the lock-on mark's two line renderers are expected to hold 5 and 26
		// points.
		Assert.Equal(new[] { 5, 26 }, lm.GetComponentsInChildren<LineRenderer>(true).Select(l => l.positionCount));
		GameManager.ins.localCtrl = me;
		mm.OnLocalCtrlSpawned(cam, 10);
		var seen = new List<string>();
		// Steps until the state is LockedOn, with a cap of 250 steps, and records each change of
		// the info text. The text is expected to climb from empty in 3% steps up to 100%.
		for (int i = 0; i < 250 && lm.state != LockOnMark.State.LockedOn; i++)
		{
			Engine.Step();
			if (seen.LastOrDefault() != txt.text) seen.Add(txt.text);
		}
		Assert.Equal(new[] { "", "3%", "6%", "9%" }, seen.Take(4));
		Assert.Equal("100%", seen.Last());
		// While foe is straight ahead, its Flight-mode mark is expected at (0, 0, 30).
		Assert.Equal(new Vector3(0, 0, 30), foe.uiMark.transform.localPosition);
		// After 100% is reached, the target becomes lockedOnActor only after 0.3s to 0.5s more,
		// together with the 'Locked On' text.
		Engine.Run(0.3f);
		Assert.Null(LockOnMark.lockedOnActor);
		Engine.Run(0.2f);
		Assert.Equal("Locked On", txt.text);
		Assert.Same(foe, LockOnMark.lockedOnActor);

		// Moving foe out of the cone deactivates the mark, moves it to (290, 0, 0) and clears
		// lockedOnActor. Moving foe back reactivates it, and destroying foe deactivates it again.
		foe.transform.position = new Vector3(100, 0, 10);
		Engine.Run(0.12f);
		Assert.Equal(new Vector3(290, 0, 0), foe.uiMark.transform.localPosition);
		Assert.Equal(LockOnMark.State.Deactivated, lm.state);
		Assert.Null(LockOnMark.lockedOnActor);
		foe.transform.position = new Vector3(0, 0, 100);
		Engine.Run(0.12f);
		Assert.Equal(LockOnMark.State.Activated, lm.state);
		Object.Destroy(foe.gameObject);
		Engine.Run(0.04f);
		Assert.Equal(LockOnMark.State.Deactivated, lm.state);
		// a hidden mark behind is not in the cone; the dead foe's mark is not picked over a live one
		mm.uiMarks[UiMark.Type.Enemy].isShowAlways = false;
		Actor("behind", "Hostile", new Vector3(0, 0, -100));
		Engine.Run(0.3f);
		Assert.Equal(LockOnMark.State.Deactivated, lm.state);
		// Moving side to foe's old spot ahead of the camera brings the state back to Activated
		// within 0.12s.
		side.transform.position = new Vector3(0, 0, 100);
		Engine.Run(0.12f);
		Assert.Equal(LockOnMark.State.Activated, lm.state);

		// Two bare JLine1 components start with 26 points each. MakeRect and MakeTris(25) each
		// leave 5 points, and neither may log an out-of-bounds SetPosition.
		var j1 = new[] { 0, 1 }.Select(i => Build.Go("line" + i).AddComponent<JLine1>()).ToArray();
		foreach (var j in j1) j.lr = j.gameObject.AddComponent<LineRenderer>();
		Engine.Step();
		Assert.Equal(new[] { 26, 26 }, j1.Select(j => j.lr.positionCount));
		j1[0].MakeRect(Vector3.zero, Vector3.one);
		j1[1].MakeTris(25);
		Assert.Equal(new[] { 5, 5 }, j1.Select(j => j.lr.positionCount));
		Assert.DoesNotContain("LineRenderer.SetPosition index out of bounds!", Engine.logs);
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>
	/// Clicks the child found at a transform path under parent. A wrong path makes Find return
	/// null, and the .gameObject access then throws.
	/// </summary>
	static void Click(Component parent, string path) { Build.Click(parent.transform.Find(path).gameObject); }

	[Fact]
	public void J20_PopupsShowRunCallbacksAndHide()
	{
		Engine.Reset();
		var jui = Build.Jui(Build.Ui("Canvas_master").transform);
		var ui = jui.ui;
		var log = "";
		var aSource = jui.GetComponent<AudioSource>();
		// An error toast sets its text, shows the screen blocker and plays the error clip as a
		// one-shot. The toast and the blocker are both gone by 1.52s.
		jui.ShowToast(Jui.Type.Error, "hi");
		Assert.Equal(("hi", true, jui.aClip.error), (ui.cg_toast.GetComponentInChildren<Text>().text, ui.img_screen.gameObject.activeSelf, aSource.lastOneShot));
		Engine.Run(1.52f);
		Assert.False(ui.cg_toast.gameObject.activeSelf || ui.img_screen.gameObject.activeSelf);

		// The yes/no popup starts off-screen at y 1000 and slides to 0 within 0.3s. After Yes it
		// is hidden within 1.02s, and only 'yes;' is logged.
		jui.ShowPopupYesNo("Sure?", () => log += "yes;", () => log += "no;");
		Assert.Equal(1000f, ui.cg_yesNoPopup.transform.localPosition.y);
		Engine.Run(0.3f);
		Assert.Equal(0f, ui.cg_yesNoPopup.transform.localPosition.y, 3);
		Click(ui.cg_yesNoPopup, "btn_yes");
		Engine.Run(1.02f);
		Assert.False(ui.cg_yesNoPopup.gameObject.activeSelf);

		// With a minimum length of 3, 'ab' keeps the popup open and shows a toast, while 'abc' is
		// accepted, passed to the callback and closes the popup.
		jui.ShowInputField("Name", InputField.ContentType.Standard, 3, 10, s => log += s + ";");
		var field = ui.root_popupInputField.GetComponentInChildren<InputField>();
		field.text = "ab";
		Click(ui.root_popupInputField, "btn_ok");
		Assert.Equal("Please type over 3 characters.", ui.cg_toast.GetComponentInChildren<Text>().text);
		field.text = "abc";
		Click(ui.root_popupInputField, "btn_ok");
		Assert.False(ui.root_popupInputField.gameObject.activeSelf);

		// The slider popup opens at its maximum of 10. OnSliderValueChanged(4) updates the label
		// and sliderVal, which the OK callback then reads.
		jui.ShowPopupSlide("How many?", 10, () => log += "slide " + jui.sliderVal + ";", null);
		Assert.Equal(10f, ui.cg_slidePopup.GetComponentInChildren<Slider>().value);
		jui.OnSliderValueChanged(4);
		Assert.Equal("4", ui.txt_sliderPopupVal.text);
		Click(ui.cg_slidePopup, "Button_ok");
		jui.Show_popupOk("Done", () => log += "ok;");
		Click(ui.root_popupOk, "btn_ok");
		Assert.False(ui.cg_slidePopup.gameObject.activeSelf || ui.root_popupOk.gameObject.activeSelf);

		// Five digits are typed, but the expected log reads 'pad 1234', so the key pad is expected
		// to keep only four.
		jui.StartCoroutine(jui.IEnum_showNumberKeyPad(() => log += "pad " + ui.txt_numberKeyPadNumber.text + ";", null));
		foreach (var n in "12345") jui.OnClick_numberKeyPadNumber(n.ToString());
		Click(ui.cg_numberKeyPad, "pn_keys/btn_ok");

		// The 1s progress bar is near half at 0.5s, and by 1.02s it is hidden and its callback has
		// run.
		jui.StartCoroutine(jui.IEnum_showProgress("Loading", 1, true, () => log += "progress;"));
		Engine.Run(0.5f);
		Assert.Equal(0.5f, ui.cg_progress.GetComponentInChildren<Slider>().value, 1);
		Engine.Run(0.52f);
		Assert.False(ui.cg_progress.gameObject.activeSelf);
		// The combined log checks both that each callback ran exactly once and the order in which
		// they ran.
		Assert.Equal("yes;abc;slide 4;ok;pad 1234;progress;", log);

		// Within 260 steps the countdown message goes Ready, 3, 2, 1, Start, then hides itself and
		// runs its callback.
		jui.ShowCountDown("Ready", 1, () => log = "go");
		var seen = new List<string>();
		for (int i = 0; i < 260; i++) { if (seen.LastOrDefault() != ui.txt_mainMsg.text) seen.Add(ui.txt_mainMsg.text); Engine.Step(); }
		Assert.Equal(new[] { "Ready", "3", "2", "1", "Start" }, seen);
		Assert.Equal(("go", false), (log, ui.txt_mainMsg.gameObject.activeSelf));

		var txt = ui.cg_dialog.transform.Find("txt_msg").GetComponent<Text>();
		// The dialog types its text out over time: 0.5s in, 4 to 6 characters of the first line
		// are shown. The second line is complete by 3.7s, and by 6.2s the callback has run and the
		// Jui is no longer active.
		jui.StartCoroutine(jui.IEnum_showDialog(new List<JLang.Data> { new JLang.Data("Hello world", ""), new JLang.Data("Bye", "") }, () => log = "read"));
		Engine.Run(0.5f);
		Assert.InRange(txt.text.Length, 4, 6);
		Assert.True(jui.isJuiActivated);
		Engine.Run(3.2f);
		Assert.Equal("Bye", txt.text);
		Engine.Run(2.5f);
		Assert.Equal(("read", false), (log, jui.isJuiActivated));

		// An inactive UiControl instance is expected to have isEnable cleared while the select
		// popup is open and set again once an option is chosen. Clicking the second entry runs the
		// second action and closes the popup.
		var hud = Object.Instantiate(Build.UiControl());
		hud.gameObject.SetActive(false);
		var go = jui.Show_selectPopup("Pick", new List<string> { "a", "b" }, new List<bool> { true, true },
			new List<UnityEngine.Events.UnityAction> { () => log = "a", () => log = "b" });
		Assert.False(hud.isEnable);
		Build.Click(go.transform.Find("popup/sr/content").GetChild(1).gameObject);
		Assert.Equal(("b", false, true), (log, go.activeSelf, hud.isEnable));

		jui.isConsoleAvailable = true;
		for (int i = 0; i < 12; i++) Jui.Log(i.ToString());
		Assert.Equal(string.Join("\n", Enumerable.Range(1, 11)), ui.txt_console.text);
		// The game message and the level-up banner show together and are both hidden after 3.02s.
		jui.ShowGameMsg("Go", Color.red);
		jui.ShowLevelUp();
		Assert.True(ui.txt_gameMsg.gameObject.activeSelf && ui.rt_levelUp.gameObject.activeSelf);
		Engine.Run(3.02f);
		Assert.False(ui.txt_gameMsg.gameObject.activeSelf || ui.rt_levelUp.gameObject.activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J21_SmallPanelsShowTheirData()
	{
		Engine.Reset();
		// The 1920x1080 screen is what the follow check below centres on before it scales points
		// to 1280x720.
		Screen.width = 1920;
		Screen.height = 1080;
		var canvas = Build.Ui("Canvas_master").transform;
		var jui = Build.Jui(canvas);
		var fm = Build.Factions(canvas);
		Text T(string name, Component parent) => Build.Text(name, parent.transform);
		Image I(string name, Component parent) => Build.Ui(name, parent.transform).AddComponent<Image>();

		var uf = Build.Ui("UiFaction", canvas).AddComponent<UiFaction>();
		uf.uiRootGo = Build.Ui("root", uf.transform, false);
		var picked = "";
		// Choosing faction 1 asks for confirmation first. The callback receives Resistance only
		// after Yes, and the faction root is then hidden.
		uf.Show(f => picked = f.ToString());
		Assert.True(uf.uiRootGo.activeSelf);
		uf.OnClick_selectFaction(1);
		Assert.Equal("Do you want to select Resistance", jui.ui.cg_yesNoPopup.GetComponentInChildren<Text>().text);
		Click(jui.ui.cg_yesNoPopup, "btn_yes");
		Assert.Equal(("Resistance", false), (picked, uf.uiRootGo.activeSelf));

		var li = Build.Ui("UiMasteryLi", canvas).AddComponent<UiMasteryLi>();
		(li.img_icon, li.txt_title, li.txt_descrition) = (I("icon", li), T("title", li), T("desc", li));
		var icon = Build.Icon("gun");
		// Init copies the icon, name and description into the row. OnClick_select hides the Jui's
		// rt_select panel.
		li.Init(new MasteryInfo { icon = icon, name = new JLang.Data("Gunner", ""), description = new JLang.Data("Shoots", "") });
		Assert.Equal((icon, "Gunner", "Shoots"), (li.img_icon.sprite, li.txt_title.text, li.txt_descrition.text));
		jui.ui.rt_select.gameObject.SetActive(true);
		li.OnClick_select();
		Assert.False(jui.ui.rt_select.gameObject.activeSelf);

		var stage = Build.MatchStage(Build.Go("Stage"), Stage.Mode.DeathMatch);
		var sp = Build.Ui("ScorePopup", canvas).AddComponent<ScorePopup>();
		var pu = sp.ui;
		pu.popupRoot = Build.Ui("popup", sp.transform, false).GetComponent<RectTransform>();
		(pu.scoreRoot, pu.blueTeamRoot, pu.redTeamRoot) = (I("score", pu.popupRoot).transform, I("blue", pu.popupRoot).transform, I("red", pu.popupRoot).transform);
		System.Func<(Vector2, bool, bool, bool)> state = () => (pu.popupRoot.sizeDelta, pu.scoreRoot.gameObject.activeSelf, pu.blueTeamRoot.gameObject.activeSelf, pu.redTeamRoot.gameObject.activeSelf);
		// In DeathMatch the popup is 600x600 and shows only the blue team list. In TeamDeathMatch,
		// Toggle(true) opens it at 1000x600 with the score and both teams, and a plain Toggle then
		// closes it.
		sp.Toggle();
		Assert.Equal((new Vector2(600, 600), false, true, false), state());
		stage.mode = Stage.Mode.TeamDeathMatch;
		sp.Toggle(true);
		Assert.Equal((new Vector2(1000, 600), true, true, true), state());
		sp.Toggle();
		Assert.False(pu.popupRoot.gameObject.activeSelf);

		var row = Build.Ui("UiPlayerLi", canvas).AddComponent<UiPlayerLi>();
		(row.txt_playerLv, row.txt_playerName, row.txt_playerDescirption, row.txt_playerState) = (T("lv", row), T("name", row), T("desc", row), T("state", row));
		(row.img_faction, row.img_playerState) = (I("faction", row), I("state", row));
		var bot = Build.Go("bot", null, false);
		bot.AddComponent<PhotonView>().viewID = 5;
		var pawn = bot.AddComponent<PawnHuman>();
		bot.AddComponent<UiMarkController>().displayedName = "Bot";
		// The bot is activated once so that its components initialise, then deactivated. The row
		// is still expected to report it as Playing.
		bot.SetActive(true);
		bot.SetActive(false);
		pawn.faction = Faction.Hostile;
		pawn.s = new PawnS { kills = 3, deaths = 1 };
		// The row shows the faction icon from the faction manager, the mark's displayed name, and
		// kills and deaths as '3K/1D'.
		row.UpdateUi(pawn);
		Assert.Equal((fm.GetFactionInfo(Faction.Hostile).icon, "Bot", "3K/1D", "Playing"), (row.img_faction.sprite, row.txt_playerName.text, row.txt_playerDescirption.text, row.txt_playerState.text));

		var server = Build.Go("ServerInfo").AddComponent<ServerInfoPanel>();
		server.txt_info = T("txt", server);
		var chat = Build.Ui("chat", canvas).AddComponent<UiChatText>();
		var chatTxt = T("txt", chat);
		Build.Set(chat, "txt_chat", chatTxt);
		// After five messages, only the last four remain in the chat text.
		foreach (var m in "abcde") chat.AddMsg(m.ToString());
		Assert.Equal("b\nc\nd\ne", chatTxt.text);
		var buff = Build.Ui("buff", canvas);
		buff.AddComponent<Image>();
		var buffTxt = T("t", buff.transform);
		// A 2.5s buff shows '2' at once and '1' after 1s, and the icon is destroyed by about 2.7s.
		var buffIcon = buff.AddComponent<UiBuffIcon>().Init(null, 2.5f);
		Assert.Equal("2", buffTxt.text);
		var fps = T("fps", canvas).gameObject.AddComponent<UiFramePerSecond>();
		var cam = Build.Go("cam").AddComponent<Camera>();
		var target = Build.Go("target").transform;
		target.position = new Vector3(1, 2, 10);
		var follow = Build.Ui("follow", canvas).AddComponent<UiSimpleFollow>();
		(follow.cam, follow.target, follow.offset) = (cam, target, Vector3.up);
		var stages = Build.Ui("UiStageSelect", canvas);
		Build.Ui("root", stages.transform, false);
		stages.AddComponent<UiStageSelect>().Toggle(true);
		Assert.True(stages.transform.Find("root").gameObject.activeSelf);

		Engine.Step();
		// Before connecting, the server panel reads Disconnected. About 2s after connecting, it
		// shows the player counts and the best region code.
		Assert.Equal("Status >>\nDisconnected", server.txt_info.text);
		// The follow element sits at target plus offset, projected to the screen, centred on the
		// 1920x1080 screen and scaled to 1280x720. A target behind the camera is parked at y 1000.
		var p = cam.WorldToScreenPoint(new Vector3(1, 3, 10));
		Assert.True(Vector3.Distance(new Vector3((p.x - 960) * 1280 / 1920f, (p.y - 540) * 720 / 1080f, 0), follow.transform.localPosition) < 1e-3f);
		target.position = new Vector3(0, 0, -10);
		PhotonNetwork.ConnectUsingSettings("0.9");
		Engine.Run(1f);
		Assert.Equal(("1", new Vector3(0, 1000, 0), "50.00"), (buffTxt.text, follow.transform.localPosition, fps.fps));
		Engine.Run(1.02f);
		Assert.Equal("Status >>\nPlayer in Server : 1\nPlayer on Gaming : 0\nSever : " + PhotonHandler.BestRegionCodeInPreferences, server.txt_info.text);
		Engine.Run(0.7f);
		Assert.True(buffIcon == null);
		// Creating a room, adding a remote player and leaving the room changes the counts to 2 on
		// the server and 1 playing.
		PhotonNetwork.CreateRoom("R", null, null);
		Engine.Step();
		PhotonNetwork.JoinRemotePlayer("Eve");
		PhotonNetwork.LeaveRoom();
		Engine.Run(1.5f);
		Assert.StartsWith("Status >>\nPlayer in Server : 2\nPlayer on Gaming : 1\n", server.txt_info.text);
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>
	/// Sends a single pointer down or up straight to the component's object, then advances time by
	/// wait seconds when wait is positive.
	/// </summary>
	static void Ptr(Component c, bool down, float wait)
	{
		var data = new PointerEventData(EventSystem.current);
		if (down) ExecuteEvents.Execute(c.gameObject, data, ExecuteEvents.pointerDownHandler);
		else ExecuteEvents.Execute(c.gameObject, data, ExecuteEvents.pointerUpHandler);
		if (wait > 0) Engine.Run(wait);
	}

	[Fact]
	public void J22_PointerTriggersTellClickPressAndDoubleClick()
	{
		Engine.Reset();
		var log = "";
		var tr = Build.Ui("btn").AddComponent<UiEventTrigger>();
		var cp = Build.Ui("btn2").AddComponent<UiEventTriggerClickOrPress>();
		foreach (var (e, n) in new[] { (tr.e_onClick, "click"), (tr.e_onDown, "down"), (tr.e_onClickDown, "clickDown"), (tr.e_onDoubleClick, "double"),
			(tr.e_onUp, "up"), (tr.e_onClickDownUp, "clickDownUp"), (cp.e_onClick, "Click"), (cp.e_onDown, "Down"), (cp.e_onUp, "Up") })
			e.AddListener(() => log += n + ";");
		// A tap is not reported as a click 0.1s after release, but it is by 0.2s, which leaves
		// room for a second tap.
		Ptr(tr, true, 0.1f);
		Ptr(tr, false, 0.1f);
		Assert.Equal("", log);
		Engine.Run(0.1f);
		Assert.Equal("click;", log);
		// Holding for 0.3s fires down, and the release that follows fires up.
		Ptr(tr, true, 0.3f);
		Assert.Equal("click;down;", log);
		Ptr(tr, false, 0.1f);
		// Two quick taps give double. A tap followed by a hold gives clickDown, and releasing that
		// hold gives clickDownUp.
		Ptr(tr, true, 0.06f); Ptr(tr, false, 0.06f); Ptr(tr, true, 0.06f); Ptr(tr, false, 0.3f);
		Ptr(tr, true, 0.06f); Ptr(tr, false, 0.06f); Ptr(tr, true, 0.3f); Ptr(tr, false, 0.3f);
		Assert.Equal("click;down;up;double;clickDown;clickDownUp;", log);
		// For the click-or-press trigger, a 0.1s tap is a Click, a 0.22s hold is a Down, and
		// releasing the hold fires Up without any wait.
		Ptr(cp, true, 0.1f);
		Ptr(cp, false, 0.3f);
		Ptr(cp, true, 0.22f);
		Assert.EndsWith("Click;Down;", log);
		Ptr(cp, false, 0);
		Assert.EndsWith("Click;Down;Up;", log);
	}

	/// <summary>
	/// True when every RGBA channel differs by less than tol.
	/// </summary>
	static bool Near(Color a, Color b, float tol) { return Mathf.Max(Mathf.Abs(a.r - b.r), Mathf.Abs(a.g - b.g), Mathf.Abs(a.b - b.b), Mathf.Abs(a.a - b.a)) < tol; }

	[Fact]
	public void J23_DecorationsAnimateTheirValues()
	{
		Engine.Reset();
		var line = AnimationCurve.Linear(0, 0, 1, 1);
		var canvas = Build.Ui("Canvas").transform;
		var cc = Build.Ui("color", canvas, false).AddComponent<CanvasRenderer>();
		var changer = cc.gameObject.AddComponent<UiAniColorChanger>();
		// Gives the colour changer H, S and V ranges of 0.2 to 0.9, the same ranges the hsv helper
		// draws from.
		foreach (var f in new[] { "varH", "varS", "varV" }) Build.Set(changer, f, new MinMax(0.2f, 0.9f));
		cc.gameObject.SetActive(true);
		var fade = Build.Ui("fade", canvas).AddComponent<CanvasRenderer>();
		var fader = fade.gameObject.AddComponent<UiAniFadeInAndOut>();
		(fader.alphaCurve, fader.speedFactor) = (line, 0.8f);
		var emph = Build.Ui("emph", canvas).AddComponent<Image>();
		emph.gameObject.AddComponent<UiAniImageEmphasize>().curve_forTween = line;
		var up = Build.Ui("up", canvas).AddComponent<UiAniUpAndDown>();
		(up.curve, up.interval) = (line, 0);
		var gloss = Build.Ui("gloss", canvas, false);
		Build.Set(gloss.AddComponent<UiGloss>(), "curve", line);
		gloss.SetActive(true);

		// Seeding with 3, drawing three colours and then seeding again lets the test predict the
		// changer's colours, provided the changer draws H, S and V in the same order from the same
		// ranges.
		Random.InitState(3);
		System.Func<Color> hsv = () => Color.HSVToRGB(Random.Range(0.2f, 0.9f), Random.Range(0.2f, 0.9f), Random.Range(0.2f, 0.9f));
		var c = new[] { hsv(), hsv(), hsv() };
		Random.InitState(3);
		Engine.Run(0.24f);
		// With interval 0, the up-and-down element is expected at y 4.8 after 0.24s.
		Assert.Equal(4.8f, up.GetComponent<RectTransform>().anchoredPosition.y, 1);
		Engine.Run(0.26f);
		// At 0.5s the colour is halfway from the first drawn colour to the second, fade alpha is
		// 0.4, and the gloss is at x -30.
		Assert.True(Near(Color.Lerp(c[0], c[1], 0.5f), cc.GetColor(), 1e-3f));
		Assert.Equal(0.4f, fade.GetAlpha(), 2);
		Assert.Equal(-30f, gloss.GetComponent<RectTransform>().anchoredPosition.x, 0);
		// Emphasize is expected to have made three child copies that grow and fade over time, with
		// the third still at unit scale at 0.5s.
		var copies = emph.transform.Cast<Transform>().ToArray();
		Assert.Equal(3, copies.Length);
		Assert.InRange(copies[0].localScale.x, 1.4f, 1.8f);
		Assert.Equal(Vector3.one, copies[2].localScale);
		Engine.Run(0.5f);
		Assert.InRange(copies[0].localScale.x, 2.4f, 2.8f);
		Assert.InRange(copies[1].localScale.x, 1.7f, 1.9f);
		Assert.InRange(copies[0].GetComponent<Image>().color.a, 0.1f, 0.25f);
		Engine.Run(0.5f);
		// At 1s the colour is halfway from the second drawn colour to the third, the gloss is at x
		// 150, and fade alpha has fallen to 0.2.
		Assert.True(Near(Color.Lerp(c[1], c[2], 0.5f), cc.GetColor(), 0.03f));
		Assert.Equal(150f, gloss.GetComponent<RectTransform>().anchoredPosition.x);
		Assert.Equal(0.2f, fade.GetAlpha(), 2);
		// After the emphasized image is moved and 0.22s more pass, the gloss is expected between x
		// -130 and -90, and every copy is back at unit scale with alpha 0.75.
		emph.rectTransform.anchoredPosition = new Vector2(800, 0);
		Engine.Run(0.22f);
		Assert.InRange(gloss.GetComponent<RectTransform>().anchoredPosition.x, -130f, -90f);
		Assert.All(copies, t => Assert.Equal((Vector3.one, 0.75f), (t.localScale, t.GetComponent<Image>().color.a)));
	}
}

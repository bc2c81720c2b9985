using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.Events;

static partial class Kit
{
	public static Actor Target(string name, Vector3 pos, int layer = 8)
	{
		var go = Build.Go(name);
		go.layer = layer;
		go.transform.position = pos;
		go.AddComponent<BoxCollider>();
		return go.AddComponent<Actor>();
	}

	public static List<StatS> Stats(params (StatType t, float c)[] st)
	{
		return st.Select(x => new StatS { t = x.t, c = x.c }).ToList();
	}

	/// <summary>An ammo item (Resources and ResourceManager under "ammo") whose shot prefab is a Bullet.</summary>
	public static Ammo Ammo()
	{
		// global:: is needed because the Kit.Ammo method hides the Ammo type inside Kit.
		var ammo = Engine.Prefab("ammo").AddComponent<global::Ammo>();
		// Name and path are both "ammo", so lookups by either one find it.
		ammo.name = ammo.s.path = "ammo";
		ammo.type = Thing.Type.Ammo;
		ammo.p_shot = Engine.Prefab("bullet").AddComponent<Bullet>();
		// Reuses the scene's ResourceManager when there is one; otherwise creates it.
		var rm = ResourceManager.ins ? ResourceManager.ins : Build.Go("ResourceManager").AddComponent<ResourceManager>();
		rm.slotItems.Add(ammo);
		Engine.AddResource("ammo", ammo);
		return ammo;
	}

	/// <summary>A vehicle weapon with two fire roots: under parent (built inactive by the caller), else a Resources prefab at path.</summary>
	public static WeaponVehicle Gun(string path, Transform parent, Thing.Type type, Ammo ammo, params (StatType, float)[] stats)
	{
		// With a parent the gun is a plain child and is not registered; without one it is a prefab
		// registered at path (see below).
		var go = parent ? Build.Go(path, parent) : Engine.Prefab(path);
		go.AddComponent<AudioSource>();
		var w = go.AddComponent<WeaponVehicle>();
		Build.Set(w, "fireRoots", new[] { Build.Go("root0", go.transform).transform, Build.Go("root1", go.transform).transform });
		Build.Set(w, "shotsPerFire", 3);
		w.type = type;
		w.ammo = ammo;
		w.ac_fire = new AudioClip("fire");
		w.s.path = path;
		w.s.stats = Stats(stats);
		if (!parent) Engine.AddResource(path, go);
		return w;
	}

	/// <summary>
	/// Pre-incremented, so the first automatic id is 1001, then 1002. The counter is static and is
	/// never reset here.
	/// </summary>
	static int viewIds = 1000;
	/// <summary>A vehicle object (inactive): Rigidbody without gravity, BoxCollider, AudioSource, layer 8, tag Hostile; when local
	/// also a PhotonView (this client's, or viewId) and a LocalInput (off until Activate) with both JInputs, a tps Cam and the UiControl prefab.</summary>
	public static GameObject Vehicle(string name, Vector3 pos, bool local, int viewId = 0)
	{
		// Built inactive so every component is set up before Awake runs.
		var go = Build.Go(name, null, false);
		go.transform.position = pos;
		go.layer = 8;
		go.tag = "Hostile";
		go.AddComponent<Rigidbody>().useGravity = false;
		go.AddComponent<BoxCollider>();
		go.AddComponent<AudioSource>();
		// Remote vehicles stop here, with no PhotonView, input or camera.
		if (!local) return go;
		// A viewId of 0 means take the next id from the counter.
		go.AddComponent<PhotonView>().viewID = viewId != 0 ? viewId : ++viewIds;
		var camGo = Build.Go("camRoot", go.transform, false);
		var cam = camGo.AddComponent<Cam>();
		cam.camRoot = cam.camTr = camGo.transform;
		cam.cam = Build.Go("cam", camGo.transform, false).AddComponent<Camera>();
		var li = go.AddComponent<LocalInput>();
		// Kept off until Activate turns it on.
		li.enabled = false;
		Build.Set(li, "keyboardAndMouse", new JInputKeyboardAndMouse());
		Build.Set(li, "touch", new JInputDualTouch());
		Build.Set(li, "tpsCam", cam);
		Build.Set(li, "ctrlUi", Build.UiControl());
		return go;
	}

	/// <summary>The HUD world of a vehicle match: Canvas_master (Build.Hud), Stage, PoolManager, offline room.</summary>
	public static void VehicleWorld()
	{
		Build.Hud();
		Build.MatchStage(Build.Go("Stage"), Stage.Mode.FlightTest);
		Build.PoolManager();
		PhotonNetwork.offlineMode = true;
		// In PUN offline mode CreateRoom makes a local room with no server, so offline mode must
		// be set first.
		PhotonNetwork.CreateRoom("room", new RoomOptions(), TypedLobby.Default);
	}

	/// <summary>A RideFlight (inactive) with body, Hp 100, HUD texts, two weapon slots (WeaponA, WeaponB) and two buttons.</summary>
	public static RideFlight Plane(string name, Vector3 pos, bool local, params SlotItemS[] items)
	{
		var go = Vehicle(name, pos, local);
		var p = go.AddComponent<RideFlight>();
		p.body = Build.Go("body", go.transform).transform;
		p.s.stats = Stats((StatType.Hp, 100));
		p.s.thingSs.AddRange(items);
		// One empty entry per button, matching the two buttons.
		p.btnThings = new List<Thing> { null, null };
		foreach (var t in new[] { Slot.Type.WeaponA, Slot.Type.WeaponB })
		{
			var slot = Build.Go("slot" + t, go.transform).AddComponent<Slot>();
			slot.type = t;
			p.slots.Add(slot);
		}
		p.hud = Build.Go("hud", go.transform).AddComponent<UiRideHud>();
		p.hud.txt_speed = Build.Text("speed", p.hud.transform);
		p.hud.txt_accel = Build.Text("accel", p.hud.transform);
		p.hud.txt_threatDist = Build.Text("threat", p.hud.transform);
		return p;
	}

	public static SlotItemS ItemS(string path, int slotIdx, int btnIdx, float inMag, params (StatType, float)[] stats)
	{
		// Only the magazine count varies; Quantity is always 100.
		var s = Build.ItemS(path, slotIdx, btnIdx, (ActorData.Type.AmmoInMag, inMag), (ActorData.Type.Quantity, 100));
		s.stats = Stats(stats);
		return s;
	}

	public static T Detector<T>(Transform tr) where T : Detector, new()
	{
		// Layer 8 and tag "Hostile" match what Vehicle and Target build by default, so those
		// objects are detectable.
		return new T { tr = tr, lMask = 1 << 8, updateInterval = 0.5f, targetTags = new[] { "Hostile" }, e_detected = new UnityEvent<Actor>(), e_detectionLost = new UnityEvent<Actor>() };
	}

	public static Turret2Axis Turret2Axis(Vector3 pos, DetectorDistAngRay det, Ammo ammo)
	{
		var go = Build.Go("turret2", null, false);
		go.transform.position = pos;
		go.AddComponent<AudioSource>();
		// global:: picks the type over Kit's method of the same name; RideTurret and Turret below
		// do the same.
		var t = go.AddComponent<global::Turret2Axis>();
		t.yAxisRoot = Build.Go("y", go.transform).transform;
		t.xAxisRoot = Build.Go("x", t.yAxisRoot).transform;
		t.weapon = Gun("gun", t.xAxisRoot, Thing.Type.AutomaticRifle, ammo, (StatType.Power, 5), (StatType.AtkInterval, 0.5f), (StatType.AccuracyFactor, 0));
		Build.Set(t, "spotLight", go.AddComponent<Light>());
		Build.Set(t, "color_activated", Color.red);
		t.s.stats = Stats((StatType.Hp, 30));
		det.tr = go.transform;
		// The ray mask is also layer 8; the cast matches the field's LayerMask type.
		Build.Set(det, "lMask_ray", (LayerMask)(1 << 8));
		t.detector = det;
		// Listeners are wired before activation, so the first detection already reaches the
		// turret.
		det.e_detected.AddPersistentListener(t.OnTargetDetected);
		det.e_detectionLost.AddPersistentListener(t.OnTargetDetectionLost);
		// Activated last so Awake sees every field set.
		go.SetActive(true);
		return t;
	}

	/// <summary>A manned turret (inactive, local) with y/x axis roots, its weapon (Resources-free child) on button 0 and its ammo item.</summary>
	public static RideTurret RideTurret(Vector3 pos, Thing.Type type, Ammo ammo, params (StatType, float)[] stats)
	{
		var t = Vehicle("rideTurret", pos, true).AddComponent<global::RideTurret>();
		t.yAxisRoot = Build.Go("y", t.transform).transform;
		t.xAxisRoot = Build.Go("x", t.yAxisRoot).transform;
		t.btnThings = new List<Thing> { Gun("gun", t.xAxisRoot, type, ammo, stats) };
		// With no ammo no ammo item is added; otherwise the item starts with 0 in the magazine.
		if (ammo) t.s.thingSs.Add(ItemS(ammo.s.path, 1000, -1, 0));
		return t;
	}

	/// <summary>An automatic Turret (Destroyable) whose weapon item (weaponS) is the Resources prefab at path; its ctrl is on the same object.</summary>
	public static Turret Turret(Vector3 pos, Detector det, string path, params (StatType, float)[] stats)
	{
		var go = Build.Go("turret", null, false);
		go.transform.position = pos;
		go.AddComponent<AudioSource>();
		var t = go.AddComponent<global::Turret>();
		t.weaponS = Build.ItemS(path, 1000);
		t.weaponS.stats = Stats(stats);
		det.tr = go.transform;
		Build.Set(t, "ctrl", go.AddComponent<Controllable>());
		Build.Set(t, "detector", det);
		Build.Set(t, "weaponRoot", Build.Go("weaponRoot", go.transform).transform);
		go.SetActive(true);
		return t;
	}

	/// <summary>A RideCar (inactive, a scene view with a LocalInput) with body, get-out root 2 m to the left, engine clips, Hp 100.</summary>
	public static RideCar Car(Vector3 pos)
	{
		// A fixed view id of 7, not taken from the counter.
		var go = Vehicle("car", pos, true, 7);
		var car = go.AddComponent<RideCar>();
		Build.Set(car, "body", Build.Go("carBody", go.transform).transform);
		var getOut = Build.Go("getOut", go.transform).transform;
		// 2 m along local -x, i.e. the car's left.
		getOut.localPosition = new Vector3(-2, 0, 0);
		Build.Set(car, "root_getOut", getOut);
		Build.Set(car, "ac_engineStart", new AudioClip("engineStart"));
		Build.Set(car, "ac_engineOn", new AudioClip("engineOn"));
		car.s.stats = Stats((StatType.Hp, 100));
		return car;
	}

	/// <summary>A local RideBicycle (inactive) with body/body0/cam and a VehiclePartsControl turning "handle" 30° about x per move.y.</summary>
	public static RideBicycle Bicycle(Vector3 pos)
	{
		var go = Vehicle("bicycle", pos, true);
		var bike = go.AddComponent<RideBicycle>();
		var body = Build.Go("bikeBody", go.transform).transform;
		Build.Set(bike, "body", body);
		Build.Set(bike, "camTr", Build.Go("bikeCam", go.transform).transform);
		bike.body0 = Build.Go("body0", body).transform;
		var parts = go.AddComponent<VehiclePartsControl>();
		// inputMag.x is 0, so move.x does nothing; move.y 0.5 turns the handle 15°.
		parts.parts = new[] { new VehiclePartsControl.Part { tr = Build.Go("handle", go.transform).transform, inputMag = new Vector2(0, 30), rotateAxis = Vector3.right } };
		return bike;
	}

	/// <summary>Names of the coroutines running in the engine (a look into the stand-in's frame loop).</summary>
	public static IEnumerable<string> Routines()
	{
		// Reads a private static field by name; if the field were renamed, f would be null and the
		// next line would throw.
		var f = typeof(Engine).GetField("routines", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
		return ((IEnumerable<Coroutine>)f.GetValue(null)).Select(c => (string)Build.Get(c, "methodName"));
	}
}

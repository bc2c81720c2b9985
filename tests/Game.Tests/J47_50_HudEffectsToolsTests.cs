/*
 * Runs game components on a host engine with fixed time steps and checks what they produce. Each
 * test starts with Engine.Reset, builds objects with the Build helpers, advances time with Step or
 * Run, and then asserts positions, colours, meshes, log lines and saved data. Each test ends by
 * requiring Engine.exceptions to be empty, so an error thrown inside a component fails the test
 * even when its other checks pass. The files cover the flight HUD and bomb guide, visual and audio
 * effects, skinned mesh combining, splat PNG export, ads and purchases, and editor tools with
 * ragdoll setup.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

public class HudEffectsToolsTests
{
	/// <summary>
	/// Compares two vectors by the length of their difference rather than per axis. The default
	/// tolerance is 0.01, and the message shows both values.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual, float tol = 0.01f) { Assert.True((expected - actual).magnitude <= tol, "expected " + expected + " got " + actual); }
	/// <summary>
	/// Looks up a parameterless instance method by name, public or private, so private methods such
	/// as UpdateThings can be run directly. A wrong name leaves GetMethod null, and the Invoke call
	/// then throws.
	/// </summary>
	static void Call(object o, string method) { o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(o, null); }

	/// <summary>
	/// The camera sits on a child of a separate "camTr" transform, which holds the position. Tests
	/// hand cam.transform.parent to BombGuide and CrossHair as their camTr.
	/// </summary>
	static Camera FlightCam(Vector3 pos)
	{
		var camTr = Build.Go("camTr").transform;
		camTr.position = pos;
		return Build.Go("cam", camTr).AddComponent<Camera>();
	}

	/// <summary>
	/// The pawn is disabled so its own update never runs; it only serves as a fixed target.
	/// </summary>
	static Pawn Bot(Vector3 pos)
	{
		var go = Build.Go("bot");
		go.transform.position = pos;
		var p = go.AddComponent<Pawn>();
		p.enabled = false;
		return p;
	}

	[Fact]
	public void J47_FlightHudSpreadsCrossHairFlashesHitMarkMarksTargetAndPlacesBombMark()
	{
		Engine.Reset();
		var canvas = Build.Ui("Canvas_master").transform;
		var ch = Build.CrossHair(canvas);
		Engine.Step(0.03f);
		// Steps are 0.03 s each. One step after Shot(28) the arms sit at 37, four steps later they
		// are back to 15, and Shot(100) pushes them to 85.
		ch.Shot(28);
		Engine.Step(0.03f);
		Near(new Vector3(0, 37), ch.crossHairT.anchoredPosition);
		Near(new Vector3(0, -37), ch.crossHairB.anchoredPosition);
		Near(new Vector3(37, 0), ch.crossHairR.anchoredPosition);
		Near(new Vector3(-37, 0), ch.crossHairL.anchoredPosition);
		for (int i = 0; i < 4; i++) Engine.Step(0.03f);
		Near(new Vector3(0, 15), ch.crossHairT.anchoredPosition);
		ch.Shot(100);
		Engine.Step(0.03f);
		Near(new Vector3(0, 85), ch.crossHairT.anchoredPosition);
		ch.ShowHitMark();
		Engine.Step(0.03f);
		// One 0.03 s step after ShowHitMark leaves the mark red at alpha 0.955. The further 0.66 s
		// must bring alpha to zero or below.
		Assert.Equal(new Color(1, 0, 0, 0.955f), ch.img_hitMark.color);
		Engine.Run(0.66f, 0.03f);
		Assert.True(ch.img_hitMark.color.a <= 0);
		ch.ToggleScope(true);
		Assert.True(ch.cr_scope.gameObject.activeSelf);

		var cam = FlightCam(Vector3.zero);
		var mark = Build.Ui("mark", canvas).AddComponent<FlightHudMark>();
		// The target is 100 m ahead of and 10 m above the camera at the origin, which falls inside
		// the view cone.
		mark.Init(Bot(new Vector3(0, 10, 100)), cam);
		Engine.Step();
		Near(new Vector3(0, 62.35f, 0), mark.transform.localPosition, 0.05f);

		var ground = Build.Go("ground").AddComponent<BoxCollider>();
		ground.size = new Vector3(10000, 1, 10000);
		ground.center = new Vector3(0, -0.5f, 0);
		var plane = Build.Go("plane");
		plane.transform.position = new Vector3(0, 102, 0);
		var rg = plane.AddComponent<Rigidbody>();
		rg.useGravity = false;
		var guideGo = Build.Go("guide", null, false);
		var guide = guideGo.AddComponent<BombGuide>();
		guide.ctrlRg = rg;
		var markTr = Build.Go("bombMark").transform;
		Build.Set(guide, "camTr", cam.transform.parent);
		Build.Set(guide, "markTr", markTr);
		guideGo.SetActive(true);
		rg.velocity = new Vector3(0, 0, 51);
		Engine.Step();
		// The rigidbody has no gravity and only z velocity, so it stays at y = 102. The expected
		// impact lies on a 45° downward line: (0,102,0) + (0,-51,51) × 2 = (0,0,102).
		Vector3 hit = rg.position + new Vector3(0, -51, 51) * (rg.position.y / 51);
		// The mark is expected 40 m from the camera parent at the origin, towards the impact
		// point, which gives (0,0,40). A pitch of 90° turns the mark to face down.
		Near(hit.normalized * 40, markTr.position);
		Assert.Equal(90, markTr.eulerAngles.x, 2);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void FlightHudMarkUsesEdgeRingOutsideTheConeAndBehind_BombGuideWithoutGround_CrossHairOffMasterCanvasAimsAt40m()
	{
		Engine.Reset();
		var cam = FlightCam(new Vector3(0, 0, -10));
		var mark = Build.Ui("mark", Build.Ui("Canvas_master").transform).AddComponent<FlightHudMark>();
		var bot = Bot(new Vector3(100, 0, 10));
		mark.Init(bot, cam);
		Engine.Step();
		// From the camera at (0,0,-10), the bot lies at (100,0,20), outside the cone, so the mark
		// is pinned to the edge ring at radius 300 along +x.
		Near(new Vector3(300, 0, 0), mark.transform.localPosition);
		bot.tr.position = new Vector3(-50, 50, -100);
		Engine.Step();
		// The bot is now behind the camera at relative (-50,50,-90). Only the screen direction
		// (-1,1)/√2 is kept, and at radius 300 this gives (-212.13, 212.13).
		Near(new Vector3(-212.13f, 212.13f, 0), mark.transform.localPosition);

		var plane = Build.Go("plane");
		plane.AddComponent<Rigidbody>().useGravity = false;
		var guideGo = Build.Go("guide", null, false);
		var guide = guideGo.AddComponent<BombGuide>();
		guide.ctrlRg = plane.GetComponent<Rigidbody>();
		Build.Set(guide, "markTr", Build.Go("bombMark").transform);
		// This guide has no ground collider and no camTr set. It must only log "..." and throw
		// nothing.
		guideGo.SetActive(true);
		Engine.Step();
		Assert.Contains("...", Engine.logs);

		var ch = Build.CrossHair(Build.Ui("Canvas_cockpit").transform);
		ch.camTr = cam.transform.parent;
		ch.targetTr = Build.Go("nose").transform;
		// A 90° yaw turns the nose forward to +x. The expected position fits a point 300 m ahead
		// of the nose at (300,0,0), approached from the camera at (0,0,-10) and placed 40 m along
		// that line.
		ch.targetTr.rotation = Quaternion.Euler(0, 90, 0);
		Engine.Step();
		Near(new Vector3(300, 0, 10).normalized * 40 + new Vector3(0, 0, -10), ch.transform.position);
		Assert.Empty(Engine.exceptions);
	}

	static Texture2D Tex(int w, int h, params Color[] px)
	{
		// SetPixels needs exactly w × h colours.
		var t = new Texture2D(w, h);
		t.SetPixels(px);
		return t;
	}

	static Material Mat(Texture tex = null)
	{
		var m = new Material(Shader.Find("Particles/Additive"));
		m.mainTexture = tex;
		return m;
	}

	/// <summary>
	/// Builds a three-vertex skinned part bound to one bone and textured with a solid 4×4 colour.
	/// Default bone weights point every vertex at bone 0, and the UVs cover the lower-left half of
	/// the texture.
	/// </summary>
	static void Skinned(Transform root, string name, Color color)
	{
		var smr = Build.Go(name, root).AddComponent<SkinnedMeshRenderer>();
		smr.bones = new[] { Build.Go("bone_" + name, root).transform };
		smr.sharedMesh = new Mesh { vertices = new Vector3[3], uv = new[] { Vector2.zero, Vector2.right, Vector2.up }, boneWeights = new BoneWeight[3] };
		smr.sharedMaterial = Mat(Tex(4, 4, Enumerable.Repeat(color, 16).ToArray()));
	}

	[Fact]
	public void J48_EffectsShieldNormalMapUvAudioSpinCloudCombinedMeshAndSplatPng()
	{
		Engine.Reset();
		// Fixing the seed makes the clip, volume and pitch chosen by AudioRandomize repeat from
		// run to run.
		Random.InitState(5);
		var fx = Build.Prefab("shield");
		var fxMat = Mat();
		fxMat.SetColor("_TintColor", new Color(0.2f, 0.4f, 1f, 0.5f));
		fx.AddComponent<MeshRenderer>().sharedMaterial = fxMat;
		fx.AddComponent<FxShield>().blinkCurve = new AnimationCurve(new Keyframe(0, 0.8f), new Keyframe(1, 0.8f));
		Engine.AddResource("fxs/shield", fx);
		var mech = Build.Go("mech");
		mech.transform.position = new Vector3(1, 2, 3);
		// The shield follows the mech with a (0,3,0) offset, so it sits at (7,3,9) after the mech
		// moves, and its expected scale is 2.
		FxShield.Show(false, mech.transform, new Vector3(0, 3, 0), 1.5f, 2f);
		var shield = Object.FindObjectOfType<FxShield>();
		Assert.Equal(Vector3.one * 2, shield.transform.localScale);

		var texs = new Texture[] { Tex(1, 1, Color.red), Tex(1, 1, Color.green), Tex(1, 1, Color.blue) };
		var water = Build.Go("water", null, false);
		water.AddComponent<MeshRenderer>().sharedMaterial = Mat();
		Build.Set(water.AddComponent<AnimatedNormalMap>(), "texs", texs);
		water.SetActive(true);
		var uv = water.AddComponent<AnimationUV>();
		// After Step plus Run(0.38) the expected offset equals vel × 0.4 s, that is (0.2, -0.4).
		// The rotor turns at 90°/s for the same 0.4 s, which gives 36°.
		uv.vel = new Vector2(0.5f, -1);
		uv.texturePropertyName = "_MainTex";
		var aSource = water.AddComponent<AudioSource>();
		var clips = new[] { new AudioClip("a"), new AudioClip("b"), new AudioClip("c") };
		water.AddComponent<AudioRandomize>().aClips = clips;
		var rotor = Build.Go("rotor").transform;
		var ani = water.AddComponent<JAniSimple>();
		ani.rotateBy = new Vector3(0, 90, 0);
		Build.Set(ani, "target", rotor);
		var cloud = Build.Go("cloud").AddComponent<PaPtcCloudControl>();
		// The cloud is expected above the target at height 100, at (7,100,9).
		cloud.targetTr = mech.transform;

		var body = Build.Go("body", null, false);
		// Both parts are in place before body is activated. The assertions below then expect a
		// single merged renderer.
		Skinned(body.transform, "legs", Color.red);
		Skinned(body.transform, "torso", Color.blue);
		body.AddComponent<SkinnedMeshCombiner>();
		body.SetActive(true);
		var body2 = Build.Go("body2", null, false);
		body2.transform.position = new Vector3(1, 2, 3);
		foreach (var part in new[] { "arm", "bare", "head" }) Skinned(body2.transform, part, Color.blue);
		// This part keeps a material with no texture, yet its vertices still count: the head's UVs
		// land after six others.
		body2.transform.Find("bare").GetComponent<SkinnedMeshRenderer>().sharedMaterial = Mat();
		body2.AddComponent<SkinnedMeshCombiner>();
		body2.SetActive(true);

		// A fresh temporary folder as dataPath keeps splat_test.png apart from other runs.
		Application.dataPath = Directory.CreateTempSubdirectory().FullName;
		var splat = Build.Go("splat", null, false).AddComponent<NewBehaviourScript>();
		// The expected bytes fit each colour channel minus the alpha texture's red, with alpha
		// taken from that red. For pixel 0 this gives 1−0.2, 0.6−0.2, 0.2−0.2 and 0.2, that is
		// 204, 102, 0 and 51.
		Build.Set(splat, "rgb", Tex(2, 1, new Color(1, 0.6f, 0.2f), new Color(0.2f, 0.2f, 0.2f)));
		Build.Set(splat, "alpha", Tex(2, 1, new Color(0.2f, 0.1f, 0), Color.black));
		Build.Set(splat, "fileName", "splat_test");
		splat.gameObject.SetActive(true);

		Engine.Step();
		mech.transform.position = new Vector3(7, 0, 9);
		Engine.Run(0.38f);
		Near(new Vector3(7, 3, 9), shield.transform.position);
		Near(new Vector3(7, 100, 9), cloud.transform.position);
		var mat = water.GetComponent<Renderer>().material;
		Assert.Same(texs[1], mat.GetTexture("_BumpMap"));
		Near(new Vector2(0.2f, -0.4f), mat.GetTextureOffset("_MainTex"), 1e-4f);
		Assert.Equal(36, rotor.eulerAngles.y, 0);
		Assert.Contains(aSource.clip, clips);
		Assert.InRange(aSource.volume, 0.9f, 1f);
		Assert.InRange(aSource.pitch, 0.9f, 1f);

		var smr = body.GetComponentsInChildren<SkinnedMeshRenderer>().Single();
		var mesh = smr.sharedMesh;
		// The two parts are packed side by side in the atlas: each UV is halved, and the torso's
		// is also shifted by 0.5 in x. Blue at atlas pixel (4,0) shows where the second texture
		// begins.
		Assert.Equal(new[] { new Vector2(0, 0), new Vector2(0.5f, 0), new Vector2(0, 0.5f), new Vector2(0.5f, 0), new Vector2(1, 0), new Vector2(0.5f, 0.5f) }, mesh.uv);
		Assert.Equal(new[] { 0, 0, 0, 1, 1, 1 }, mesh.boneWeights.Select(w => w.boneIndex0));
		Assert.Equal(new[] { "bone_legs", "bone_torso" }, smr.bones.Select(b => b.name));
		var atlas = (Texture2D)smr.sharedMaterial.mainTexture;
		Assert.Equal(Color.red, atlas.GetPixel(0, 0));
		Assert.Equal(Color.blue, atlas.GetPixel(4, 0));
		var smr2 = body2.GetComponent<SkinnedMeshRenderer>();
		var mesh2 = smr2.sharedMesh;
		// With all vertices at zero, bone matrix times bindpose must map vertex 0 back to body2's
		// position at (1,2,3).
		Near(body2.transform.position, (smr2.bones[0].localToWorldMatrix * mesh2.bindposes[0]).MultiplyPoint(mesh2.vertices[0]));
		// The third part, the head, is expected in the upper row of the atlas, so its UVs start at
		// y = 0.5.
		Assert.Equal(new[] { new Vector2(0, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0, 1) }, mesh2.uv.Skip(6));

		var png = BigGustave.Png.Open(File.ReadAllBytes(Path.Combine(Application.dataPath, "splat_test.png")));
		var px = new[] { png.GetPixel(0, 0), png.GetPixel(1, 0) };
		Assert.Equal(new byte[] { 204, 102, 0, 51, 51, 51, 51, 0 }, px.SelectMany(p => new[] { p.R, p.G, p.B, p.A }));

		Engine.Run(0.6f);
		Assert.Same(texs[0], mat.GetTexture("_BumpMap"));
		var tint = shield.GetComponent<Renderer>().material.GetColor("_TintColor");
		// The blink curve is a flat 0.8 and is expected scaled by 0.48 at this moment, while the
		// tint's RGB stays as set.
		Assert.Equal(0.8f * 0.48f, tint.a, 2);
		Assert.Equal(new Color(0.2f, 0.4f, 1f), new Color(tint.r, tint.g, tint.b));
		Assert.True(Quaternion.Angle(Quaternion.Euler(-90, 0, -102), shield.transform.rotation) < 0.5f);
		Engine.Run(0.6f);
		// After about 1.6 s in total, past the 1.5 passed to Show, the shield is destroyed.
		// Unity's overloaded == reports a destroyed object as null.
		Assert.True(shield == null);
		FxShield.Show(true, mech.transform, Vector3.zero, 1.5f, 2f);
		Engine.Run(1f);
		// This shield was shown with true, and after 1 s its renderer is expected to be disabled.
		Assert.False(Object.FindObjectOfType<FxShield>().GetComponent<Renderer>().enabled);
		Assert.Empty(Engine.exceptions);
	}

	static App AppStarted()
	{
		// googleBanner is static and outlives a test, so it is cleared before startup and again at
		// the end of the ad test.
		App.googleBanner = null;
		var app = Build.App(null);
		Engine.Run(0.1f);
		return app;
	}

	[Fact]
	public void J49_AppSetsAdUnitsTogglesBannerPicksAdsByWeightAndUnpaidPurchaseFails()
	{
		Engine.Reset();
		var app = AppStarted();
		var ads = (AndroidAdMobController)AndroidAdMob.Client;
		Assert.Equal(("banner", "interstitial", "video"), (ads.BannersUunitId, ads.InterstisialUnitId, ads.RewardedVideoAdUnitId));
		Assert.Contains("Success: Billing init complete inventory contains: 0 products", Engine.logs);
		// Without a purchase set up beforehand, the startup purchase fails as unpaid and no
		// "Product Purchased" line appears.
		Assert.Contains("Product Purchase Failed: 1 Purchase not paid", Engine.logs);
		Assert.DoesNotContain(Engine.logs, l => l.StartsWith("Product Purchased"));

		app.ToggleBanner(true);
		Engine.Step();
		// Toggling the banner off and on again must reuse the one banner rather than create
		// another.
		var banner = ads.banners.Single();
		Assert.True(banner.IsOnScreen);
		app.ToggleBanner(false);
		Assert.False(banner.IsOnScreen);
		app.ToggleBanner(true);
		Assert.True(banner.IsOnScreen);
		Assert.Single(ads.banners);

		Random.InitState(3);
		// With weights 0.3 and 0.3, 300 calls should average about 90 shows of each ad type; 60 to
		// 120 allows for chance. Each call logs exactly one line, which the counts below check.
		for (int i = 0; i < 300; i++) app.ShowFullScreenAd(0.3f, 0.3f);
		Engine.Step();
		Assert.InRange(ads.InterstitialShows, 60, 120);
		Assert.InRange(ads.RewardedVideoShows, 60, 120);
		Assert.Equal(ads.InterstitialShows, Engine.logs.Count(l => l == "interstial ad show!"));
		Assert.Equal(ads.RewardedVideoShows, Engine.logs.Count(l => l == "video ad show!"));
		Assert.Equal(300 - ads.InterstitialShows - ads.RewardedVideoShows, Engine.logs.Count(l => l == "no ad"));
		Assert.Empty(Engine.exceptions);
		App.googleBanner = null;
	}

	[Fact]
	public void J49_PaidPurchaseShowsProductPurchased()
	{
		Engine.Reset();
		// The purchase must be set before startup, because the purchase check runs while the app
		// starts.
		AndroidInAppPurchaseManager.Client.TestSetPurchase("support_1000");
		AppStarted();
		Assert.Contains(Engine.logs, l => l.StartsWith("Product Purchased: support_1000\n Full Response: {"));
		Assert.Equal("support_1000", AndroidInAppPurchaseManager.Client.Inventory.Purchases.Single().SKU);
	}

	[Fact]
	public void J50_EditorToolsCopyPawnDeletePrefsRebuildThingsAndSetUpRagdoll()
	{
		Engine.Reset();
		var user = Build.Persistent(Build.StartingPawn("Old")).GetComponent<User>();
		var sword = Kit.Item<Thing>("Things/Sword", Thing.Type.Melee);
		// The sword's button index is set to -1, yet after the update the owned copy's index 3 is
		// expected to survive.
		sword.s.SetBtnIdx(-1);
		var bow = Kit.Item<Thing>("Things/Bow", Thing.Type.ManualRifle);
		SlotItemS Owned(string path)
		{
			var s = Build.ItemS(path, 2, 3);
			s.lv = 4;
			return s;
		}
		var pawn = Build.Prefab("Pawns/Zed").AddComponent<Pawn>();
		pawn.s = Build.StartingPawn("Zed");
		pawn.s.thingSs.AddRange(new[] { Owned("Things/Old"), Owned("Things/Sword") });
		var gu = Build.Go("GameUtility").AddComponent<GameUtility>();
		Build.Set(gu, "user", user);
		Build.Set(gu, "pawn", pawn);
		Build.Set(gu, "thingss", new List<List<SlotItem>> { new List<SlotItem> { sword, bow } });

		Call(gu, "UpdateThings");
		// The update rebuilds the list in slot order and drops "Things/Old". The owned sword keeps
		// level 4, slot 2 and button 3, while the new bow starts at level 1 with slot index 1000.
		Assert.Equal(new[] { "Things/Sword", "Things/Bow" }, pawn.s.thingSs.Select(s => s.path));
		var swordS = pawn.s.thingSs[0];
		Assert.Equal((4, 2, 3), (swordS.lv, swordS.uiSlotIdx, swordS.GetBtnIdx()));
		Assert.Equal((1, 1000), (pawn.s.thingSs[1].lv, pawn.s.thingSs[1].uiSlotIdx));

		// The user receives a separate copy of the pawn data, so later edits to pawn.s must not
		// reach it.
		gu.ReplacePawnS0OfUser();
		var copy = user.s.pawns[0];
		Assert.NotSame(pawn.s, copy);
		Assert.Equal("Zed", copy.name);
		Assert.Equal((4, 2), (copy.thingSs[0].lv, copy.thingSs[0].uiSlotIdx));

		PlayerPrefs.SetString("csd", "{}");
		gu.DeleteAllSaves();
		Assert.False(PlayerPrefs.HasKey("csd"));

		var ride = Build.Prefab("Rides/Plane").AddComponent<Ride>();
		var old = Owned("Things/Sword");
		ride.s.thingSs.Add(old);
		Build.Set(ride, "slotItems", new List<SlotItem> { sword, bow });
		// The ride's update replaces its stored entries with new objects but carries over level
		// and slot from the matching old one.
		Call(ride, "UpdateThings");
		Assert.NotSame(old, ride.s.thingSs[0]);
		Assert.Equal((4, 2), (ride.s.thingSs[0].lv, ride.s.thingSs[0].uiSlotIdx));
		Assert.Equal("Things/Bow", ride.s.thingSs[1].path);
		Call(ride, "ClearThings");
		Assert.Empty(ride.s.thingSs);

		var human = Build.Prefab("Pawns/Ragdoll");
		human.AddComponent<Rigidbody>();
		GameObject Part(string name, int layer)
		{
			var go = Build.Go(name, human.transform);
			go.layer = layer;
			go.AddComponent<Rigidbody>();
			go.AddComponent<BoxCollider>();
			return go;
		}
		var arm = Part("arm", 8);
		var prop = Part("prop", 0);
		// Parts on layer 8 are expected to move to layer 9 and become kinematic triggers with an
		// ActorHitBox. The layer 0 part is expected to stay untouched.
		human.AddComponent<PawnHuman>().SetupRagdoll();
		Assert.Equal(9, arm.layer);
		Assert.True(arm.GetComponent<Rigidbody>().isKinematic && arm.GetComponent<Collider>().isTrigger);
		Assert.NotNull(arm.GetComponent<ActorHitBox>());
		Assert.False(prop.GetComponent<Rigidbody>().isKinematic || prop.GetComponent<Collider>().isTrigger || prop.GetComponent<ActorHitBox>() != null);
		Assert.Empty(Engine.exceptions);
	}
}

/*
 * xUnit journeys through the title flow on the headless engine. Each test resets the engine's
 * static world, then builds scenes or a persistent SceneControl through Build helpers. It advances
 * frames with Engine.Step (one frame) or Engine.Run (seconds of play) and asserts on UI text,
 * active panels, PlayerPrefs and Photon state. Title() is the shared start for the character-list
 * tests: reset, register the title scenes with the given pawns, load 1_title and step one frame
 * before looking up the TitleManager. Several tests end by asserting that Engine.exceptions is
 * empty, so an exception collected during any frame fails them.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class TitleTests
{
	static TitleManager Title(params PawnS[] pawns)
	{
		Engine.Reset();
		Build.TitleScenes(pawns);
		SceneManager.LoadScene("1_title");
		Engine.Step();
		return Object.FindObjectOfType<TitleManager>();
	}

	/// <summary>
	/// Row names in child order, so assertions check both which characters are listed and their
	/// order.
	/// </summary>
	static string[] Rows() => PawnSelector.ins.liRoot.GetComponentsInChildren<UiCharacterLi>().Select(li => li.txt_name.text).ToArray();
	static Text Txt(string field) => (Text)Build.Get(PawnSelector.ins, field);
	/// <summary>
	/// Takes a field holding either a GameObject or a Component and reads activeSelf, so a child
	/// inside a hidden parent still reads true.
	/// </summary>
	static bool On(string field) { var v = Build.Get(PawnSelector.ins, field); return (v as GameObject ?? ((Component)v).gameObject).activeSelf; }

	[Fact]
	public void J1_TitleLoadsAdditiveThenStartOpensCharacterList()
	{
		var tm = Title(Build.StartingPawn());
		// Right after loading, the loading image is up and Start is hidden; both flip only after
		// 0.1 s of frames, once PawnSelector.ins exists.
		Assert.True(tm.imgGo_loading.activeSelf);
		Assert.False(tm.btnGo_start.activeSelf);
		Engine.Run(0.1f);
		Assert.True(PawnSelector.ins);
		Assert.Equal("1_title", SceneManager.GetActiveScene().name);
		Assert.False(tm.imgGo_loading.activeSelf);
		Assert.True(tm.btnGo_start.activeSelf);
		Assert.Equal("100", UiGold.ins.GetComponentInChildren<Text>().text);

		// Press returns whether the button was found and clicked, so a missing btn_start fails
		// here rather than at a later assertion.
		Assert.True(Build.Press("btn_start"));
		Assert.False(GameObject.Find("pn_title"));
		Assert.Equal("Select a character", Txt("txt_title").text);
		Assert.Equal(new[] { "<Lv.1> Hero" }, Rows());
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J1_StartWithoutCharactersOpensCreateScreen()
	{
		Title();
		Engine.Run(0.1f);
		Build.Press("btn_start");
		// With no characters, the panels are checked only after one more frame.
		Engine.Step();
		Assert.False(On("pn_pawnSelect"));
		Assert.True(On("pn_pawnCreate"));
		Assert.Equal("Soldier", Txt("txt_pawnName").text);
	}

	[Fact]
	public void J2_CharacterListSelectsDeletesAndCreates()
	{
		Title(Build.StartingPawn("Ann"), Build.StartingPawn("Bob", 3, Faction.Resistance), Build.StartingPawn("Cid"));
		Engine.Run(0.1f);
		Build.Press("btn_start");
		Assert.Equal(new[] { "<Lv.1> Ann", "<Lv.3> Bob", "<Lv.1> Cid" }, Rows());
		var lis = PawnSelector.ins.liRoot.GetComponentsInChildren<UiCharacterLi>();
		Assert.Equal("icon_Resistance", lis[1].img_faction.sprite.name);
		Assert.True(On("btn_addNewCharacter"));

		// Delete first asks for confirmation; Ann is gone from the list only after Yes and one
		// frame.
		Build.Click(lis[0].btn_delete.gameObject);
		Assert.Equal("Do you really want to delete the character?", Jui.ins.ui.cg_yesNoPopup.GetComponentInChildren<Text>().text);
		Build.Press("btn_yes");
		Engine.Step();
		Assert.Equal(new[] { "<Lv.3> Bob", "<Lv.1> Cid" }, Rows());

		var users = User.ins.s.pawns;
		// After the delete, two pawns remain (Bob, Cid); adding three makes five, which hides the
		// add button, and RemoveRange(2, 3) brings the list back to two.
		users.AddRange(new[] { "D", "E", "F" }.Select(n => Build.StartingPawn(n)));
		PawnSelector.ins.UpdateLis(users);
		Assert.False(On("btn_addNewCharacter"));
		users.RemoveRange(2, 3);
		PawnSelector.ins.UpdateLis(users);

		Build.Press("btn_addNewCharacter");
		Engine.Step();
		var previews = ((Transform)Build.Get(PawnSelector.ins, "root_3d")).GetComponentsInChildren<Pawn>();
		Assert.Equal(new Vector3(0, 100, 0), previews[0].transform.localPosition);
		Assert.Equal("Soldier", Txt("txt_pawnName").text);
		Assert.Equal("A trained rifleman.\n\n- HP : 100 \n- Stamina : 50 ", Txt("txt_pawnDescription").text);
		Assert.False(On("btn_pawnPrev"));
		// The create screen starts on Soldier with Prev hidden; one Next reaches Scout, where Next
		// hides, so Scout is the last class.
		Build.Press("btn_pawnNext");
		Assert.Equal("Scout", Txt("txt_pawnName").text);
		Assert.True(On("btn_pawnPrev"));
		Assert.False(On("btn_pawnNext"));

		Build.Press("btn_create");
		var input = Jui.ins.ui.root_popupInputField.GetComponentInChildren<InputField>();
		// "Jo" has two characters and is rejected with a toast, leaving the count at 2; "Valkyrie"
		// is accepted, listed third and saved in userS.
		input.text = "Jo";
		Build.Press("btn_ok");
		Assert.Equal("Please type over 3 characters.", Jui.ins.ui.cg_toast.GetComponentInChildren<Text>().text);
		Assert.Equal(2, users.Count);
		input.text = "Valkyrie";
		Build.Press("btn_ok");
		Assert.True(On("pn_pawnSelect"));
		Engine.Step();
		Assert.Equal(new[] { "<Lv.3> Bob", "<Lv.1> Cid", "<Lv.1> Valkyrie" }, Rows());
		Assert.Equal(StatType.Speed, users[2].statSs[1].t);
		Assert.Contains("\"name\":\"Valkyrie\"", PlayerPrefs.GetString("userS"));

		// Selecting the second row (Cid) moves that same pawn object to index 0 and shows the
		// loading canvas.
		var cid = users[1];
		Build.Click(PawnSelector.ins.liRoot.GetComponentsInChildren<UiCharacterLi>()[1].btn_select.gameObject);
		Assert.Same(cid, users[0]);
		Assert.True(SceneControl.ins.r.cv.gameObject.activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J3_LoadingScreenLoadsTheStageWithAdsAndMusic()
	{
		Engine.Reset();
		var stage = Build.StageAsset(Build.StagePath, "stage", Stage.Mode.Single, Stage.AdInfo.AdOnStart.GoogleInterstisial, Stage.AdInfo.BannerMode.Always);
		Engine.AddScene("stage", () => Build.App(null));
		var r = Build.Persistent(Build.StartingPawn()).GetComponent<SceneControl>().r;
		// Raises the first story's level requirement to 2, above the level-1 starting pawn.
		StoryManager.ins.stories[0].requirement.lv = 2;
		PhotonNetwork.ConnectUsingSettings("0.9");
		Engine.Step();
		// The test joins a room first so it can check below that loading the stage left it.
		PhotonNetwork.CreateRoom("room", new RoomOptions(), TypedLobby.Default);
		Engine.Step();
		Assert.True(PhotonNetwork.inRoom);

		SceneControl.ins.SetBg(Build.StagePath);
		Assert.True(r.cv.gameObject.activeSelf);
		Engine.Step();
		Assert.Equal("Village", r.txt_sceneTitle.text);
		Assert.Equal("A quiet village behind the front.", r.txt_sceneDescription.text);
		Assert.StartsWith("Tip:", r.txt_gameTip.text);
		// Fill is recorded once per frame until the stage scene is active; rounded to two places,
		// the first three frames read 0.3, 0.6 and 0.9.
		var fills = new List<double>();
		while (SceneManager.GetActiveScene().name != "stage")
		{
			Engine.Step();
			fills.Add(System.Math.Round(r.img_progressBar.fillAmount, 2));
		}
		Assert.Equal(new[] { 0.3, 0.6, 0.9 }, fills.Take(3));
		Assert.True(SceneControl.ins.isSceneLoadComplete);
		var ads = SA.Common.Pattern.Singleton<AndroidAdMobController>.Instance;
		Assert.Equal(1, ads.InterstitialLoads);
		Assert.Single(ads.banners);
		Assert.False(PhotonNetwork.inRoom);
		var bgm = SceneControl.ins.aSources[0];
		Assert.Same(stage.aClip_bgm, bgm.clip);
		Assert.True(bgm.isPlaying && SceneControl.ins.aSources[1].isPlaying);
		// The canvas is still up after 1 s and gone by 1.2 s, and the music volume then sits near
		// 0.4; it reaches 1 after two more seconds.
		Engine.Run(1f);
		Assert.True(r.cv.gameObject.activeSelf);
		Engine.Run(0.2f);
		Assert.False(r.cv.gameObject.activeSelf);
		Assert.InRange(bgm.volume, 0.35f, 0.45f);
		Engine.Run(2f);
		Assert.Equal(1f, bgm.volume);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J3_SelectedCharacterEntersTheStageMatch()
	{
		Engine.Reset();
		Build.Game();
		SceneManager.LoadScene("1_title");
		Engine.Run(0.2f);
		Build.Press("btn_start");
		Build.Press("btn_select");
		Engine.Run(2.5f);
		var r = SceneControl.ins.r;
		Assert.Equal("The war reached the valley.", r.txt_stroy.text);
		Engine.Run(10f);
		Assert.Equal(Build.StageSceneName, SceneManager.GetActiveScene().name);
		Assert.Contains("\"isStoryShown\":true", PlayerPrefs.GetString("userS"));
		Assert.True(PhotonNetwork.inRoom);
		Assert.IsType<PawnHuman>(GameManager.ins.localCtrl);
		Assert.Equal("Hero", ((Pawn)GameManager.ins.localCtrl).s.name);
		// Escape opens the player list, where the local player shows no kills and no deaths.
		Input.SetKey(KeyCode.Escape, true);
		Engine.Step();
		Assert.Equal("0K/0D", Object.FindObjectOfType<UiPlayerLi>().txt_playerDescirption.text);
		// Entering again after isStoryShown is saved shows no story: the story group is inactive
		// 1.5 s later.
		SceneControl.ins.SetBg(Build.StagePath);
		Engine.Run(1.5f);
		Assert.False(r.cg_stroy.gameObject.activeSelf);
		Engine.Run(3f);
		var stories = StoryManager.ins.stories;
		// A second story with the same requirement is shown on the next entry, so stories are
		// picked beyond the first.
		stories.Add(new Story { requirement = stories[0].requirement, dials = new List<List<JLang.Data>> { new List<JLang.Data> { Kit.D("The front moved on.") } } });
		SceneControl.ins.SetBg(Build.StagePath);
		Engine.Run(2.5f);
		Assert.Equal("The front moved on.", r.txt_stroy.text);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J3_UnknownStageGoesBackToTitleAndDisconnects()
	{
		Engine.Reset();
		Build.TitleScenes();
		var r = Build.Persistent(Build.StartingPawn()).GetComponent<SceneControl>().r;
		PhotonNetwork.ConnectUsingSettings("0.9");
		Engine.Step();
		SceneControl.ins.SetBg("Stages/Nowhere");
		Engine.Step();
		Assert.Equal("타이틀로", r.txt_sceneTitle.text);
		while (SceneManager.GetActiveScene().name != "1_title") Engine.Step();
		Assert.False(PhotonNetwork.connected);
		// The canvas hides between 0.9 s and 1.1 s after the reload, and only one SceneControl
		// exists, so the persistent one is not duplicated.
		Engine.Run(0.9f);
		Assert.True(r.cv.gameObject.activeSelf);
		Engine.Run(0.2f);
		Assert.False(r.cv.gameObject.activeSelf);
		Assert.Single(Object.FindObjectsOfType<SceneControl>());
	}

	[Fact]
	public void J3_StoryShowsEachLineThenIsMarkedShown()
	{
		Engine.Reset();
		var r = Build.Persistent(Build.StartingPawn()).GetComponent<SceneControl>().r;
		var pawn = User.ins.s.pawns[0];
		SceneControl.ins.ShowStory(StoryManager.ins.stories[0].dials[0]);
		Assert.True(r.cg_stroy.gameObject.activeSelf);
		Engine.Run(0.5f);
		// Half a second in, the group's alpha is about 0.5, between 0.45 and 0.55.
		Assert.InRange(r.cg_stroy.alpha, 0.45f, 0.55f);
		Engine.Run(2f);
		Assert.Equal("The war reached the valley.", r.txt_stroy.text);
		Assert.True(r.txt_stroy.canvasRenderer.GetAlpha() >= 1f);
		// Each line stays about three seconds; after the last one the group is hidden,
		// isStoryShown is set and storyIdx stays 0.
		Engine.Run(3f);
		Assert.Equal("You took up arms.", r.txt_stroy.text);
		Engine.Run(3f);
		Assert.False(r.cg_stroy.gameObject.activeSelf);
		Assert.True(pawn.isStoryShown);
		Assert.Equal(0, pawn.storyIdx);
	}
}

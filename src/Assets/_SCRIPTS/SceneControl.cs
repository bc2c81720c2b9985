/*
 * Runs the loading screen used when moving between stages and the lobby, and plays stage audio.
 * SetBg starts a coroutine that shows a cleared loading canvas and loads a Stage asset from
 * Resources. It may then play a story for the user's first pawn, fade the audio out, and load the
 * stage's scene (or "1_title" when no asset is found) while copying progress into the bar. Finally
 * it sets up ads, Photon and music for the stage and fades the canvas out through Hide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FullInspector;
using UnityEngine.SceneManagement;

/// <summary>
/// 스테이지의 비주얼과 로비의 존나 기초적인 매니저.
/// </summary>
public class SceneControl : BaseBehavior<FullSerializerSerializer>
{
	/// <summary>
	/// Inspector-assigned references to the loading canvas, story panel, texts and mini loading
	/// panel used below.
	/// </summary>
	[System.Serializable]
	public class R
	{
		public Canvas cv;
		public CanvasGroup cg_loading;
		public CanvasGroup cg_stroy;
		public Image img_progressBar;

		public Text txt_sceneTitle;
		public Text txt_sceneDescription;
		public Text txt_gameTip;
		public Text txt_stroy;
		public UiChatText progressTxt;
	

		public GameObject go_loadingMini;
		public Text txt_loadingMiniMsg;

		public List<AudioSource> aSources_bgm;
		public List<AudioSource> aSources_ambient;
	}

	public static SceneControl ins;
	public SceneControl.R r;

	public Stage stage;
	[HideInInspector]
	public string photonRoomName;
	[SerializeField]
	string lobbyStagePath;
	[SerializeField]
	List<JLang.Data> tips;

	[HideInInspector]
	public AudioSource[] aSources;

	[HideInInspector]
	public bool isSceneLoadComplete;
	/// <summary>
	/// Keeps the first instance as ins and caches its AudioSource components, and any later
	/// instance destroys its own GameObject. aSources needs at least two sources, because the
	/// coroutine uses index 0 for background music and index 1 for ambient sound.
	/// </summary>
	protected override void Awake()
	{
		
		base.Awake ();
		if (ins == null) {
			aSources = GetComponents<AudioSource> ();
			ins = this;
		} else {
			Destroy (gameObject);
		}
	}

	public void ToLobby()
	{
		// An empty lobby path means leaving goes through a Photon disconnect instead of a scene
		// load.
		if (lobbyStagePath == string.Empty) {
			PhotonNetwork.Disconnect ();
		} else {
			SetBg (lobbyStagePath);
		}
	}

	public void SetBg(string _stagePath)
	{
		StartCoroutine (IEnum_showLoadingUI (_stagePath));

	}
	/// <summary>
	/// Clears the texts and bar and shows the canvas, then waits one frame so the cleared screen is
	/// drawn before the synchronous Resources.Load. A null result selects the title-scene path for
	/// the rest of the coroutine.
	/// </summary>
	IEnumerator IEnum_showLoadingUI(string _stagePath)
	{
		r.progressTxt.Clear ();
		r.txt_sceneTitle.text = string.Empty;
		r.txt_sceneDescription.text = string.Empty;
		r.txt_gameTip.text = string.Empty;
		r.img_progressBar.fillAmount = 0f;
		r.cg_loading.alpha = 1f;
		r.cv.gameObject.SetActive (true);
		yield return null;
		stage = Resources.Load<Stage> (_stagePath);
		if (stage != null) {
			r.txt_sceneTitle.text = JLang.ToStr (stage.title);
			r.txt_sceneDescription.text = JLang.ToStr (stage.description);
		} else {
			r.txt_sceneTitle.text = "타이틀로";
			r.txt_sceneDescription.text = string.Empty;
		}

		// Random.Range with int bounds excludes the upper bound, so any index from 0 to Count - 1
		// can be picked, and tips needs at least one entry.
		r.txt_gameTip.text = JLang.ToStr(tips[Random.Range(0, tips.Count)]);

		r.img_progressBar.fillAmount = 0f;


		PawnS pawnS = User.ins.s.pawns [0];
		{
			// If the current story was already shown, the next story becomes due once its
			// requirement holds, and storyIdx advances to it. Otherwise the current story is due
			// if its requirement holds. A due story is marked shown and saved before its first
			// dialogue list plays, and loading resumes only after it finishes.
			bool isSatisfyStroyRequirement = false;
			if (pawnS.isStoryShown) {
				//isStoryShown 이면
				if (pawnS.storyIdx + 1 < StoryManager.ins.stories.Count && StoryManager.ins.stories [pawnS.storyIdx + 1].requirement.IsSatisfiedBy (pawnS)) {
					pawnS.storyIdx++;
					isSatisfyStroyRequirement = true;
				}
			} else {
				//isStoryShown 아니면
				if (StoryManager.ins.stories [pawnS.storyIdx].requirement.IsSatisfiedBy (pawnS)) {
					isSatisfyStroyRequirement = true;
				}
			}
			if(isSatisfyStroyRequirement) {
				pawnS.isStoryShown = true;
				User.ins.SaveAllAndSync();
				LeanTween.delayedCall(1f, ()=>{
					r.cg_loading.alpha = 1.1f;
				});
				yield return StartCoroutine (IEnum_showStory (StoryManager.ins.stories [pawnS.storyIdx].dials [0]));
			}
		}





		// Each source fades from its own starting volume to zero over one second while the scene
		// load proceeds.
		foreach (AudioSource aSource in aSources) {
			float startVolume = aSource.volume;
			LeanTween.value (gameObject, t => {
				aSource.volume = Mathf.Lerp (startVolume, 0f, t);
			}, 0f, 1f, 1f);
		}

		#region Change SceneAsync
		{
			AsyncOperation loadSceneOperation = null;
			if (stage != null) {
				loadSceneOperation = SceneManager.LoadSceneAsync (stage.sceneName, LoadSceneMode.Single);
			} else {
				loadSceneOperation = SceneManager.LoadSceneAsync ("1_title", LoadSceneMode.Single);
			}
			// Polled every frame until the load is done, copying the operation's progress into the
			// bar's fill.
			while (!loadSceneOperation.isDone) {
				r.img_progressBar.fillAmount = loadSceneOperation.progress;
				yield return null;
			}
			isSceneLoadComplete = true;
		}

		#endregion
		//Change Scene Area
		if (stage != null) {
			// App lives in the newly loaded scene, so ins is looked up again after loading.
			App.ins = FindObjectOfType<App> ();
			switch(stage.adInfo.adOnStart) {
			case Stage.AdInfo.AdOnStart.GoogleInterstisial:
				App.ins.ShowInterstisials ();
				break;
			case Stage.AdInfo.AdOnStart.GoogleVideo:
				App.ins.ShowVideo ();
				break;
			case Stage.AdInfo.AdOnStart.None:

				break;
			}

			switch (stage.adInfo.bannerMode) {
			case Stage.AdInfo.BannerMode.Always:
				App.ins.ToggleBanner (true);
				break;
			case Stage.AdInfo.BannerMode.OnlyInven:
				App.ins.ToggleBanner (false);
				break;
			case Stage.AdInfo.BannerMode.None:
				App.ins.ToggleBanner (false);
				break;
			}

			if (PhotonNetwork.inRoom) {
				PhotonNetwork.LeaveRoom ();
			}
			// Music goes on source 0 and ambience on source 1, then every source's volume rises
			// from 0 to 1 over three seconds.
			aSources [0].clip = stage.aClip_bgm;
			aSources [1].clip = stage.aClip_ambient;
			aSources [0].Play ();
			aSources [1].Play ();
			LeanTween.value (gameObject, t => {
				for(int i=0;i<aSources.Length ;i++){
					aSources[i].volume = t;
				}
			}, 0f, 1f, 3f);
		} else {
			// With no stage, the canvas fades out over one second and is deactivated before Hide
			// runs.
			PhotonNetwork.Disconnect ();
			LeanTween.value (gameObject, t => {
				r.cg_loading.alpha = t;
			}, 1f, 0f, 1f);
			yield return new WaitForSeconds (1f);
			r.cv.gameObject.SetActive (false);
		}
		Hide ();
	}

	/// <summary>
	/// Fills the bar and fades the loading group out over one second, then deactivates the canvas
	/// at 1.1 seconds so the fade has finished first.
	/// </summary>
	public void Hide()
	{
		r.img_progressBar.fillAmount = 1f;
		LeanTween.value (gameObject, t => {
			r.cg_loading.alpha = t;
		}, 1f, 0f, 1f);
		LeanTween.delayedCall (1.1f, () => {
			r.cv.gameObject.SetActive (false);
		});
	}
	public void SetProgressText(string _txt)
	{
		if (r.progressTxt) {
			r.progressTxt.AddMsg (_txt);
		}
	}

	public void ToggleLodingUiMini(bool _isOn, string _msg)
	{
		r.cv.gameObject.SetActive (_isOn);
		r.go_loadingMini.SetActive (_isOn);
		r.txt_loadingMiniMsg.text = _msg;
	}

	public void ShowStory(List<JLang.Data> _jLangDatas)
	{
		StartCoroutine ("IEnum_showStory", _jLangDatas);
	}

	/// <summary>
	/// Fades the story panel in over about one second, then fades each entry's text in over one
	/// second and holds it for two. Afterwards it fades the panel out, deactivates it and marks the
	/// first pawn's story as shown. Three entries take roughly 1 + 3 × (1 + 2) + 1 = 11 seconds.
	/// </summary>
	public IEnumerator IEnum_showStory (List<JLang.Data> _jLangDatas)
	{
		r.cg_stroy.gameObject.SetActive (true);
		int idx = 0;
		float t = 0f;
		r.txt_stroy.text = string.Empty;
		CanvasRenderer cr_txtStroy = r.txt_stroy.GetComponent<CanvasRenderer> ();
		while (t < 1f) {
			t += Time.deltaTime;
			r.cg_stroy.alpha = t;
			yield return null;
		}
		while (idx < _jLangDatas.Count) {
			t = 0f;
			cr_txtStroy.SetAlpha (0f);
			r.txt_stroy.text = JLang.ToStr (_jLangDatas [idx]);
			while (t < 1f) {
				t += Time.deltaTime;
				cr_txtStroy.SetAlpha (t);
				yield return null;
			}
			yield return new WaitForSeconds (2f);
			idx++;
		}
		t = 1f;
		while (t > 0f) {
			t -= Time.deltaTime;
			r.cg_stroy.alpha = t;
			yield return null;
		}
		r.cg_stroy.gameObject.SetActive (false);
		User.ins.s.pawns [0].isStoryShown = true;
	}
}

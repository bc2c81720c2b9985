/*
 * Title screen controller. Start keeps the screen awake, loads the 1_title_additive scene on top
 * of the current one, waits for it to finish, then hides the loading image and shows the start
 * button. Clicking start opens pawn selection when saved pawns exist; otherwise it starts creating
 * a new character.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static JLang;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;


public class TitleManager : MonoBehaviour {


	public GameObject btnGo_start;
	public GameObject imgGo_loading;


	public AudioClip ac_bgm;
	AudioSource as_master;

	IEnumerator Start() {

		Screen.sleepTimeout = SleepTimeout.NeverSleep;


		AsyncOperation operation = 
			SceneManager.LoadSceneAsync( "1_title_additive", LoadSceneMode.Additive );


		while( !operation.isDone ) {
			yield return null;
		}
		
		
		imgGo_loading.SetActive( false );
		btnGo_start.SetActive( true );

	}

	public void OnClick_start() {

		if( User.ins.s.pawns.Count > 0 ) {
			PawnSelector.ins.ShowPawnSelect( PawnSelector.Mode.Select, User.ins.s.pawns );
		}
		else {
			PawnSelector.ins.TryAddNewCharacter();
		}
	}



}

/*
 * Persistent singleton for player data. Awake keeps the first instance across scene loads and
 * destroys later ones. It also loads two JSON blobs from PlayerPrefs: csd under the key "csd" and
 * s, with preferences and pawns, under "userS". Gold changes and scene loads refresh UiGold when
 * it exists, and the save methods serialize back to the same keys.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using EasyButtons;
using System;
using FullInspector;
using Newtonsoft.Json;

public class User : BaseBehavior<FullInspector.FullSerializerSerializer> {

	[Serializable]
	public class CloudSaveData {
		public int lv;
		public string nick;

		public float gold;
		public float exp;

		public int kills;
		public int deaths;

		public int supportPoint;

		public string data;
	}

	[Serializable]
	public class S {

		public Dictionary<Preference.Type, float> preferences;

		public List<PawnS> pawns;

	}

	

	public Locale locale;

	public CloudSaveData csd;
	public S s;

	public static User ins;


	[HideInInspector]
	public Pawn pawn;

	[HideInInspector]
	public Ride ride;

	protected override void Awake() {
		
		if( ins ) {
			GameObject.Destroy( gameObject );
		}
		else {

			// Load runs before ins is set, so the instance is filled before anything can reach it
			// through ins.
			Load();
			ins = this;
			DontDestroyOnLoad( gameObject );

		}



	}

	public void Start() {


		// Calls the scene-load handler directly so the gold display refreshes for the first scene
		// too.
		OnLevelWasLoaded( 0 );


	}
	void OnLevelWasLoaded( int level ) {
		if( UiGold.ins ) {
			UiGold.ins.UpdateUI( csd.gold );
		}

		
	}


	public void AddGold( float _amount ) {

		csd.gold += _amount;
		if( UiGold.ins != null ) {
			UiGold.ins.UpdateUI( csd.gold );
		}

	}



	public void SaveCsd() {

		PlayerPrefs.SetString( "csd", JsonConvert.SerializeObject( csd ) );

	}

	public void SaveAndSncyCsd() {
		SaveCsd();
		
		print( "구글 클라우드와 싱크..." );
		
	}


	
	public void SaveAllAndSync() {
		PlayerPrefs.SetString( "csd", JsonConvert.SerializeObject( csd ) );
		PlayerPrefs.SetString( "userS", JsonConvert.SerializeObject( s ) );
	}

	/// <summary>
	/// A missing key leaves that field at the value it already had.
	/// </summary>
	public void Load() {
		if( PlayerPrefs.HasKey("csd") ) {
			csd = JsonConvert.DeserializeObject<CloudSaveData>( PlayerPrefs.GetString("csd") );
		}
		if( PlayerPrefs.HasKey("userS") ) {
			s = JsonConvert.DeserializeObject<S>( PlayerPrefs.GetString("userS") );
		}
	}





}

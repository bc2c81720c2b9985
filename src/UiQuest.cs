/*
 * Runs a pawn's quests from receiving through each step to completion, and lists them in the
 * journal. The current quest is kept at index 0 of pawn.s.questSs: Receive inserts there, and
 * Show_questState moves the given quest there. The UI shares state with QuestManager.ins, which is
 * told the current quest and step and has its kill and gather trackers cleared before each step
 * and on completion. After each receive and completion the user data is saved through
 * User.ins.SaveAllAndSync.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 퀘스트 UI.
/// 받기/완료 팝업, 진행중인 퀘스트의 목표 표시, 일지의 퀘스트 목록.
/// 목표를 보여줄 때 QuestManager의 단계별 체크를 시작한다.
/// 진행중인 퀘스트는 항상 pawn.s.questSs[0] 이다.
/// </summary>
public class UiQuest : MonoBehaviour {

	public enum QuestPopupMode {
		Receive,
		Complete
	}

	public static UiQuest ins;

	// 진행중인 퀘스트의 목표
	[SerializeField]
	GameObject root_questState;
	[SerializeField]
	Text txt_questTitle;
	[SerializeField]
	Text txt_questState;

	// 일지
	[SerializeField]
	Transform root_uiQuestLis;
	[SerializeField]
	Text p_uiQuestLi;

	List<Text> uiQuestLis = new List<Text>();

	void Awake() {
		ins = this;
	}


	#region Popup
	/// <summary>
	/// The quest comes from _quest, else from the interaction, else from the pawn's current quest,
	/// so with neither given the pawn must already hold one at index 0. Receive runs only if the
	/// player answers yes, but Complete runs at once.
	/// </summary>
	public void ShowQuestPopup( QuestPopupMode _mode, Interaction.Quest _itr, Pawn _pawn, Quest _quest = null ) {
		var quest = _quest;
		if( quest == null ) {
			quest = ( _itr != null ) ? _itr.quest : _pawn.s.questSs[0].p;
		}

		switch( _mode ) {
		case QuestPopupMode.Receive:
			var msg = quest.info.title.ToStr() + "\n\n" + quest.info.description.ToStr()
				+ "\n\n" + JLang.Get( "Do you accept this quest?", "퀘스트를 수락하시겠습니까?" );
			Jui.ins.ShowPopupYesNo( msg, () => {
				Receive( quest, _itr, _pawn );
			} );
			break;

		case QuestPopupMode.Complete:
			Complete( quest, _pawn );
			break;
		}
	}

	void Receive( Quest _quest, Interaction.Quest _itr, Pawn _pawn ) {
		if( _pawn.s.questSs == null ) {
			_pawn.s.questSs = new List<QuestS>();
		}

		var questS = new QuestS();
		questS.id = _quest.id;
		questS.p = _quest;
		questS.cnts = new Dictionary<string, int>();

		// 다시 받는 퀘스트 (스테이지 퀘스트)
		var oldQuestS = _pawn.s.questSs.Find( x=>x.id == _quest.id );
		if( oldQuestS != null ) {
			questS.clearCnt = oldQuestS.clearCnt;
			_pawn.s.questSs.Remove( oldQuestS );
		}
		_pawn.s.questSs.Insert( 0, questS );
		QuestManager.ins.questS = questS;

		// 퀘스트를 준 액터는 이제 진행중 대사와 마크.
		if( _itr != null ) {
			_itr.isIng = true;
			if( _itr.uiMark ) {
				Destroy( _itr.uiMark.gameObject );
			}
			_itr.uiMark = UiMarkManager.ins.AddUiMark(
				_itr.interactable.GetComponent<UiMarkController>(), UiMark.Type.QuestStarted );
		}

		// Starts at step 0, data 0. Because _quest is passed, Show_questState finds the entry just
		// inserted and keeps it at index 0.
		Show_questState( _quest, 0, 0, _pawn );
		User.ins.SaveAllAndSync();
	}

	void Complete( Quest _quest, Pawn _pawn ) {
		// An entry with this id must exist. It is marked completed but stays in the list, so the
		// journal still shows it.
		var questS = _pawn.s.questSs.Find( x=>x.id == _quest.id );
		questS.isCompleted = true;
		questS.clearCnt += 1;

		// 체크 중지
		var qm = QuestManager.ins;
		qm.kills = null;
		qm.gathers = null;

		// 퀘스트를 준 액터에서 퀘스트 제거
		if( qm.questCaster != null && qm.questInteraction != null && qm.questInteraction.quest == _quest ) {
			qm.questCaster.interactions.Remove( qm.questInteraction );
			if( qm.questInteraction.uiMark ) {
				Destroy( qm.questInteraction.uiMark.gameObject );
			}
		}

		root_questState.SetActive( false );

		var reward = _quest.info.reward;
		var rewardStr = string.Empty;
		if( reward != null ) {
			rewardStr = SendReward( reward, _pawn );
		}

		User.ins.SaveAllAndSync();

		Jui.ins.Show_popupOk( _quest.info.resultTitle.ToStr() + "\n\n" + _quest.info.resultDescription.ToStr() + rewardStr );
	}

	// 보상을 주고 그 내용을 돌려준다.
	string SendReward( Reward _reward, Pawn _pawn ) {
		// Each reward line starts with "\n ". A non-empty result gets one more leading newline to
		// set it apart from the result description. For example, 50 gold and 0 exp give "\n\n Gold
		// +50".
		var result = string.Empty;

		if( _reward.gold != 0 ) {
			_pawn.s.gold += _reward.gold;
			result += "\n Gold +" + _reward.gold;
		}

		if( _reward.exp != 0 ) {
			_pawn.AddExp( _reward.exp );
			result += "\n Exp +" + _reward.exp;
		}

		if( _reward.thingInfos != null ) {
			for( int i = 0; i < _reward.thingInfos.Count; i++ ) {
				var info = _reward.thingInfos[i];

				// The JSON round trip gives the pawn a new SlotItemS built from the template's s,
				// so later changes do not reach the reward template. The level comes from the
				// reward entry. If the item has no Quantity data, info.quantity shows only in the
				// text.
				var thingS = JsonConvert.DeserializeObject<SlotItemS>( JsonConvert.SerializeObject( info.thing.s ) );
				thingS.p = info.thing;
				thingS.lv = info.lv;
				thingS.uiSlotIdx = 1000;
				var quantity = ActorStatic.Get( thingS.datas, ActorData.Type.Quantity );
				if( quantity != null ) {
					quantity.val = info.quantity;
				}
				_pawn.AddSiS( thingS );

				result += "\n " + info.thing.fullName.ToStr() + " x" + info.quantity;
			}
		}

		if( _reward.reputations != null ) {
			if( _pawn.s.factionScores == null ) {
				_pawn.s.factionScores = new List<Reputation>();
			}
			for( int i = 0; i < _reward.reputations.Count; i++ ) {
				var rep = _reward.reputations[i];
				// A faction the pawn already has gains the reward score. An unknown faction gets a
				// new entry that starts at that score.
				var score = _pawn.s.factionScores.Find( x=>x.faction == rep.faction );
				if( score == null ) {
					_pawn.s.factionScores.Add( new Reputation() { faction = rep.faction, score = rep.score } );
				}
				else {
					score.score += rep.score;
				}
			}
		}

		return ( result != string.Empty ) ? "\n" + result : result;
	}
	#endregion


	#region Quest state
	/// <summary>
	/// 진행중인 퀘스트의 단계를 보여주고 그 단계의 체크를 시작한다.
	/// _quest가 null이면 진행중인 퀘스트 (questSs[0]).
	/// </summary>
	public void Show_questState( Quest _quest, int _stepIdx, int _stepDataIdx, Pawn _pawn ) {
		QuestS questS;
		if( _quest != null ) {
			// The given quest's entry must exist. It is moved to the front so it becomes the
			// current quest.
			questS = _pawn.s.questSs.Find( x=>x.id == _quest.id );
			_pawn.s.questSs.Remove( questS );
			_pawn.s.questSs.Insert( 0, questS );
		}
		else {
			questS = _pawn.s.questSs[0];
		}
		var quest = ( _quest != null ) ? _quest : questS.p;

		// The step is stored on the QuestS, so the journal's "(n/m)" follows it.
		questS.stepIdx = _stepIdx;
		questS.stepDataIdx = _stepDataIdx;

		var qm = QuestManager.ins;
		qm.quest = quest;
		qm.kills = null;
		qm.gathers = null;

		root_questState.SetActive( true );
		txt_questTitle.text = quest.info.title.ToStr();

		// _stepIdx must be a valid index into quest.steps. A step of any type not listed below
		// shows the title and empty-handed checks: only the text cleared earlier stays.
		var step = quest.steps[_stepIdx];

		if( step is QuestStep.MoveTo ) {
			Update_questState( step.title.ToStr() );
			qm.StartCheckQuestMoveTo( (QuestStep.MoveTo)step, _pawn );
		}
		else if( step is QuestStep.Kill ) {
			qm.StartCheckQuestKill( (QuestStep.Kill)step, _pawn );
			Update_questState( qm.GetKillDescription( _pawn ) );
		}
		else if( step is QuestStep.Gather ) {
			qm.StartCheckQuestGather( (QuestStep.Gather)step, _pawn );
			Update_questState( qm.GetGatherDescription( _pawn ) );
		}
		else if( step is QuestStep.TalkTo ) {
			var talkTo = (QuestStep.TalkTo)step;
			// Only the first data entry's actorName is used. A GameObject with that name and an
			// Interactable must be in the scene when the step is shown.
			var target = GameObject.Find( talkTo.datas[0].actorName ).GetComponent<Interactable>();
			Update_questState( step.title.ToStr() );
			qm.StartCheckQuestTalkTo( talkTo, target, _pawn );
		}
		else if( step is QuestStep.SendTo ) {
			var sendTo = (QuestStep.SendTo)step;
			var target = GameObject.Find( sendTo.datas[0].to ).GetComponent<Interactable>();
			Update_questState( step.title.ToStr() );
			qm.StartCheckQuestSendTo( quest, sendTo, target, _pawn );
		}
	}

	public void Update_questState( string _state ) {
		txt_questState.text = _state;
	}
	#endregion


	#region Journal
	/// <summary>
	/// Rebuilt from scratch in questSs order, so the current quest is listed first.
	/// </summary>
	public void SetUiQuestLis( Pawn _pawn ) {
		JMethod.DestroyAndClear( uiQuestLis );

		if( _pawn.s.questSs == null ) {
			return;
		}

		for( int i = 0; i < _pawn.s.questSs.Count; i++ ) {
			var questS = _pawn.s.questSs[i];

			// For example, stepIdx 1 in a quest of 3 steps reads "In progress (2/3)".
			var state = questS.isCompleted 
				? JLang.Get( "Completed", "완료" ) 
				: JLang.Get( "In progress", "진행중" ) + " (" + ( questS.stepIdx + 1 ) + "/" + questS.p.steps.Count + ")";

			var uiQuestLi = Instantiate( p_uiQuestLi );
			uiQuestLi.gameObject.AttachTo( root_uiQuestLis, Vector3.zero, Vector3.zero, Vector3.one );
			uiQuestLi.text = questS.p.info.title.ToStr() + " - " + state;
			uiQuestLis.Add( uiQuestLi );
		}
	}
	#endregion
}

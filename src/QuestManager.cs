/*
 * Drives quest progress for the local pawn as a scene singleton. Start waits for GameManager's
 * local controller. It then either opens the receive popup for a stage quest, or takes the first
 * listed quest whose saved record is missing or incomplete and attaches a quest interaction and
 * mark to its caster. Each StartCheckQuest method sets up tracking for one step kind: MoveTo polls
 * distance in a coroutine, TalkTo and SendTo add a talk interaction that runs once, and Gather and
 * Kill store targets that OnThingGathered and OnActorKilled count against. Progress lives in
 * QuestS records, mostly pawn.s.questSs[0], and is written out through User.ins.SaveAllAndSync.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FullInspector;
using MiniJSON;
using Newtonsoft.Json;
using UnityEngine.UI;
using System;
using static JLang;

public class QuestManager : BaseBehavior<FullInspector.FullSerializerSerializer> {

	/// <summary>
	/// Assigned in every Awake without a check, so the last awakened instance wins.
	/// </summary>
	public static QuestManager ins;

	public List<Quest> quests;

	[HideInInspector]
	public List<QuestStep.Gather.Data> gathers;

	[HideInInspector]
	public List<QuestStep.Kill.Data> kills;

	[HideInInspector]
	public Quest quest;
	[HideInInspector]
	public QuestS questS;

	[HideInInspector]
	public Interactable questCaster;

	[HideInInspector]
	public Interaction.Quest questInteraction;

	UiMarkController uiMarkCtrl_objective;

	protected override void Awake() {
		base.Awake();
		ins = this;


		// Needs a direct child named uiMarkCtrl_objective carrying a UiMarkController, otherwise
		// the chained call fails on null.
		uiMarkCtrl_objective = transform.FindChild( "uiMarkCtrl_objective" ).GetComponent<UiMarkController>();
		uiMarkCtrl_objective.gameObject.SetActive( false );

	}

	
	IEnumerator Start() {

		while( GameManager.ins.localCtrl == null ) {
			yield return null;
		}

		yield return null;


		// Assumes the local controller is a Pawn; any other type throws InvalidCastException.
		var pawn = (Pawn)GameManager.ins.localCtrl;

		
		// Only the first entry is tested for the stage flag, so quests must not be empty.
		if( quests[0].isStageQuest ) {

			quest = quests[0];
			UiQuest.ins.ShowQuestPopup( UiQuest.QuestPopupMode.Receive, null, pawn, quests[0] );
		}
		else {
			print( "stage quest 아님" );
			// Example: ids 1, 2, 3 where only 1 has a record and it is completed; i = 0 is
			// skipped, i = 1 has no record and is offered fresh, and the loop breaks.
			for( int i = 0; i < quests.Count; i++ ) {
				questS = pawn.s.questSs.Find( x=>x.id == quests[i].id );
				// The caster is looked up by object name on every pass, even for quests that end
				// up skipped.
				questCaster = GameObject.Find( quests[i].info.casterName ).GetComponent<Interactable>();

				if( questS != null  ) {
					if( !questS.isCompleted ) {

						// continue quest
						quest = quests[i];
						var uiMark = UiMarkManager.ins.AddUiMark(
							questCaster.GetComponent<UiMarkController>(), UiMark.Type.QuestStarted );
						
						// Resumes at the saved step and data indices with true, where a fresh
						// quest passes 0, 0 and false.
						questInteraction = new Interaction.Quest( quest, questS.stepIdx, questS.stepDataIdx, true, uiMark );
						questCaster.interactions.Add( questInteraction );

						
						UiQuest.ins.Show_questState( quest, questS.stepIdx, questS.stepDataIdx, pawn );
						
						break;
					}
				}
				else {
					// no progress
					quest = quests[i];
					var uiMark = UiMarkManager.ins.AddUiMark(
							questCaster.GetComponent<UiMarkController>(), UiMark.Type.Quest );
						
						
					questInteraction = new Interaction.Quest( quest, 0, 0, false, uiMark );
					questCaster.interactions.Add( questInteraction );

						

					break;
				}
			}
			
		}


	}


	#region MoveTo : 퀘스트중 이동퀘스트일 경우 체크


	/// <summary>
	/// questS must already be set, because the coroutine reads and writes its indices.
	/// </summary>
	public void StartCheckQuestMoveTo( QuestStep.MoveTo _moveTo, Pawn _pawn ) {

		StartCoroutine( IEnum_startCheckQuestMoveTo( _moveTo, _pawn ) );
	}


	/// <summary>
	/// The outer loop visits destinations from questS.stepDataIdx onward. Example with 3
	/// destinations and stepDataIdx 1: reaching the second moves the index to 2 and saves, and
	/// reaching the third leaves the loop so the step can advance.
	/// </summary>
	IEnumerator IEnum_startCheckQuestMoveTo( QuestStep.MoveTo _moveTo, Pawn _pawn ) {
		
		while( true ) {
			//다음 목적지..

			var curStepData = questS.stepDataIdx;
			var targetPos = _moveTo.datas[curStepData].pos;
			var radius = _moveTo.datas[curStepData].radius;


			if( _moveTo.datas[curStepData].showPosMark ) {
				uiMarkCtrl_objective.gameObject.SetActive( true );
				uiMarkCtrl_objective.tr.position = targetPos;
			}
			else {
				uiMarkCtrl_objective.gameObject.SetActive( false );
			}
			

			var wait = new WaitForSeconds( 0.3f );
			while( true ) {
				
				var dist = Vector3.Distance( _pawn.tr.position, targetPos );

				// Strict comparison, so a radius of 0 can never be met.
				if( dist < radius ) {
					break;
				}
				yield return wait;
			}
			

			// Saving after each intermediate destination lets a reload resume at the next one.
			if( curStepData < _moveTo.datas.Count -1 ) {
				// 마지막 목적지가 아니면..

				questS.stepDataIdx     += 1;
				
				UiQuest.ins.Update_questState( "다음 목적지로..." );
				User.ins.SaveAllAndSync();

			}
			else {
				break;
			}
			
			
			
		}

		//마지막 목적지 까지 도달했으면...
		print( questS.stepIdx + "/" + questS.p.steps.Count );
		// Advances to the next step if one remains; on the last step it opens the complete popup
		// and leaves stepIdx unchanged.
		if( questS.stepIdx < questS.p.steps.Count -1 ) {
			questS.stepIdx += 1;
			print( questS.stepIdx );
			UiQuest.ins.Show_questState( quest, questS.stepIdx, 0, _pawn );
			User.ins.SaveAllAndSync();
		}
		else {
			UiQuest.ins.ShowQuestPopup( UiQuest.QuestPopupMode.Complete, null, _pawn, quest );
		}

		


	}
	#endregion


	#region Talk To : 퀘스트 전달하고 끝
	public void StartCheckQuestTalkTo( QuestStep.TalkTo _talkTo, Interactable _targetItr, Pawn _Pawn ) {
		var pawn = _Pawn;

		// Lifts the marker above the target actor by the target's markOffsetY; the target must
		// carry a UiMarkController.
		uiMarkCtrl_objective.tr.position = _targetItr.actor.tr.position 
			+ Vector3.up * _targetItr.GetComponent<UiMarkController>().markOffsetY;
		this.uiMarkCtrl_objective.gameObject.SetActive( true );

		var interaction = new Interaction.Talk();
		interaction.interactable = _targetItr;
		interaction.overridedTitle = new Data( "Quest talk", "퀘스트 대화.." );
		// Only the first TalkTo data entry supplies the dialogue.
		interaction.dials = _talkTo.datas[0].dials;
		// Runs when the talk finishes and removes its own interaction, so the talk is offered
		// once.
		interaction.actOnCoplete = delegate {
			// Example with 3 steps: stepIdx 1 becomes 2 and the next step is shown, while stepIdx
			// 2 opens the complete popup instead.
			if( pawn.s.questSs[0].stepIdx < pawn.s.questSs[0].p.steps.Count -1 ) {

				pawn.s.questSs[0].stepIdx    += 1;
				pawn.s.questSs[0].stepDataIdx = 0;
				print( pawn.s.questSs[0].stepIdx );
				User.ins.SaveAllAndSync();
				UiQuest.ins.Show_questState( null, pawn.s.questSs[0].stepIdx, 0, pawn );
			}
			else {
				UiQuest.ins.ShowQuestPopup( UiQuest.QuestPopupMode.Complete, null, pawn );
			}

			this.uiMarkCtrl_objective.gameObject.SetActive( false );
			_targetItr.interactions.Remove( interaction );
		};
		
		_targetItr.interactions.Add( interaction );
	}
	#endregion




	#region Gather : 물품획득 퀘스트
	public void StartCheckQuestGather( QuestStep.Gather _gather, Pawn _pawn ) {

		gathers = _gather.datas;


		// Counts are built only when absent or empty, so counts restored from a save survive. The
		// step-advance path clears them, so the next step starts from zero.
		if(  _pawn.s.questSs[0].cnts == null || _pawn.s.questSs[0].cnts.Count == 0 ) {
			var cnts = new Dictionary<string, int>();
			for( int i = 0; i < gathers.Count; i++ ) {
				// Dictionary.Add throws if two entries share a thing name.
				cnts.Add( gathers[i].thing.name, 0 );
			}
			_pawn.s.questSs[0].cnts = cnts;
		}


	}
	/// <summary>
	/// Joins one "name : current/target" piece per entry with no separator, e.g. "A : 1/3B : 0/2".
	/// Counts are read under each thing's s.path, and a key missing from cnts throws
	/// KeyNotFoundException.
	/// </summary>
	public string GetGatherDescription( Pawn _pawn ) {
		var result = string.Empty;
		for( int i = 0; i < gathers.Count; i++ ) {
			var name = gathers[i].thing.fullName.ToStr();
			print( gathers[i].thing.s.path );
			var current = _pawn.s.questSs[0].cnts[gathers[i].thing.s.path];
			var target = gathers[i].targetCnt;
			result = result + name + " : " + current + "/" + target;
		}
		return result;
	}
	public void OnThingGathered( Thing _gathered, Controllable _gatherer ) {
		if( gathers == null ) return;

		// A target matches when its thing name equals the gathered thing's s.path; the first match
		// is used.
		var gather = gathers.Find( x=>x.thing.name == _gathered.s.path );

		if( gather != null && _gatherer is Pawn ) {
			var pawn = (Pawn) _gatherer;

			pawn.s.questSs[0].cnts[_gathered.s.path] += 1;
			UiQuest.ins.Update_questState( GetGatherDescription( pawn ) );

			// Fulfilled only if every target reached its count; targets 3 and 2 with counts 3 and
			// 1 stay unfulfilled.
			var isFullfilled = true;
			for( int i = 0; i < gathers.Count; i++ ) {
				if( pawn.s.questSs[0].cnts[gathers[i].thing.name] < gathers[i].targetCnt ) {
					isFullfilled = false;
				}
			}

			if( isFullfilled ) {
				if( pawn.s.questSs[0].stepIdx < pawn.s.questSs[0].p.steps.Count -1 ) {
					pawn.s.questSs[0].stepIdx += 1;
					pawn.s.questSs[0].cnts.Clear();
					print( "sda;f;akds;fk;da " + quest.name );
					UiQuest.ins.Show_questState( quest, pawn.s.questSs[0].stepIdx, 0, pawn );
				}
				else {
					UiQuest.ins.ShowQuestPopup( UiQuest.QuestPopupMode.Complete, null, pawn );
				}
			}

			print( "save..." );
			// Saves after every matching pickup by a pawn, whether or not the step finished.
			User.ins.SaveAllAndSync();

		}
	}
	#endregion


	#region Kill : 액터 처치 퀘스트
	public void StartCheckQuestKill( QuestStep.Kill _kill, Pawn _pawn ) {

		// Same pattern as gathering, with counts keyed by actor name.
		kills = _kill.datas;

		if( _pawn.s.questSs[0].cnts == null || _pawn.s.questSs[0].cnts.Count == 0 ) {
			var dic = new Dictionary<string, int>();
			for( int i = 0; i < kills.Count; i++ ) {
				dic.Add( kills[i].actor.name, 0 );
			}
			_pawn.s.questSs[0].cnts = dic;
		}

		

	}

	public string GetKillDescription( Pawn _pawn  ) {
		var result = string.Empty;
		for( int i = 0; i < kills.Count; i++ ) {
			var name = kills[i].actor.fullName.ToStr();
			var current = _pawn.s.questSs[0].cnts[kills[i].actor.name];
			var target = kills[i].targetCnt;
			result = result + name + " : " + current + "/" + target;
		}
		return result;
	}

	public void OnActorKilled( Actor _killed, Controllable _killer ) {
		if( kills == null  ) return;
		// The killed actor is cast to Pawn before any filtering, so a non-Pawn actor throws here.
		var killedPrefabName = ((Pawn)_killed).s.path;
		var kill = kills.Find( x=>x.actor.name == killedPrefabName );
		if( kill != null && _killer is Pawn ) {
			var pawn = (Pawn)_killer;


			pawn.s.questSs[0].cnts[killedPrefabName] += 1;
			UiQuest.ins.Update_questState( GetKillDescription( pawn ) );

			var isFullfilled = true;
			for( int i = 0; i < kills.Count; i++ ) {
				if( pawn.s.questSs[0].cnts[kills[i].actor.name] < kills[i].targetCnt ) {
					isFullfilled = false;
				}
			}

			if( isFullfilled ) {
				if( pawn.s.questSs[0].stepIdx < pawn.s.questSs[0].p.steps.Count -1 ) {
					pawn.s.questSs[0].stepIdx += 1;
					
					pawn.s.questSs[0].cnts.Clear();
					print( pawn.s.questSs[0].stepIdx );
					UiQuest.ins.Show_questState( null, pawn.s.questSs[0].stepIdx, 0, pawn );
				}
				else {
					UiQuest.ins.ShowQuestPopup( UiQuest.QuestPopupMode.Complete, null, pawn );
				}
			}

			User.ins.SaveAllAndSync();
		}
	}
	#endregion



	#region Send To : 퀘스트 물건을 들고가서 주고 끝.
	/// <summary>
	/// Works like the TalkTo check, but the dialogue comes from the step's own dials list,
	/// stepDataIdx is left as is, and the quest is passed to the complete popup.
	/// </summary>
	public void StartCheckQuestSendTo( Quest _quest, QuestStep.SendTo _sendTo, Interactable _targetItr, Pawn _Pawn ) {
		var pawn = _Pawn;

		uiMarkCtrl_objective.tr.position = _targetItr.actor.tr.position + Vector3.up * _targetItr.GetComponent<UiMarkController>().markOffsetY;
		this.uiMarkCtrl_objective.gameObject.SetActive( true );

		var interaction = new Interaction.Talk();
		interaction.interactable = _targetItr;
		interaction.overridedTitle = new Data( "퀘스트 대화..(돌려주기)", "퀘스트 대화.." );
		interaction.dials = _sendTo.dials;
		interaction.actOnCoplete = delegate {
			if( pawn.s.questSs[0].stepIdx < pawn.s.questSs[0].p.steps.Count -1 ) {

				pawn.s.questSs[0].stepIdx += 1;
				print( pawn.s.questSs[0].stepIdx );

				UiQuest.ins.Show_questState( null, pawn.s.questSs[0].stepIdx, 0, pawn );
				// Only the advancing branch saves; the completion branch does not save inside this
				// delegate.
				User.ins.SaveAllAndSync();
				
				
			}
			else {
				print( "와우 퀘스트 완료!!!!!!!" );
				print( _quest.name );
				UiQuest.ins.ShowQuestPopup( UiQuest.QuestPopupMode.Complete, null, pawn, _quest );
			}
			this.uiMarkCtrl_objective.gameObject.SetActive( false );
			_targetItr.interactions.Remove( interaction );

			print( "폰 thing에서 아이템 제거..." );
			
		};
		
		_targetItr.interactions.Add( interaction );
	}
	#endregion



}

// Everything the game loads by name, registered as Unity's build would hold it: the title scenes, the Stage asset the
// starting character names with its "_stageGo" (spawn roots, ground), the stage scene, and the human pawn prefab at the character's path.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
	public static partial class Build
	{
		/// <summary>Registers a scene builder that logs the load, as Unity's player log does.</summary>
		public static void Scene(string name, Action build)
		{
			Engine.AddScene(name, () => { build(); Debug.Log("scene " + name + " loaded"); });
		}

		/// <summary>The stage scene: the HUD ("Canvas_master", its button opening the character window), an EventSystem,
		/// the scene's Stage (GameManager swaps in the "_stageGo"), ChatManager, UiQuest, UiPlayerList, App, FactionManager and
		/// the GameManager.</summary>
		public static void StageScene(string stagePath, Stage.Mode mode)
		{
			var canvas = Hud();
			var info = canvas.GetComponentInChildren<UiPlayerInfoManager>(true);
			Button("btn_playerInfo", canvas).onClick.AddPersistentListener<bool>(info.Toggle_playerInfo, true);
			Go("EventSystem").AddComponent<EventSystem>();
			MatchStage(Go("Stage"), mode).path = stagePath;
			Chat(canvas);
			UiQuest(canvas);
			PlayerList(canvas);
			App(null);
			Factions(null);
			MatchManager<global::GameManager>();
		}

		public static void Game()
		{
			TitleScenes(HumanS("Hero"));
			StageAsset(StagePath, StageSceneName, Stage.Mode.Single);
			var stageGo = MatchStage(Prefab("Village_stageGo"), Stage.Mode.Single);
			stageGo.path = StagePath;
			stageGo.sceneName = StageSceneName;
			var ground = Go("ground", stageGo.transform).AddComponent<BoxCollider>();
			ground.size = new Vector3(200f, 1f, 200f);
			ground.center = new Vector3(0f, -0.5f, 0f);
			Engine.AddResource(StagePath + "_stageGo", stageGo.gameObject);
			Scene(StageSceneName, () => StageScene(StagePath, Stage.Mode.Single));
			PawnHuman(PawnPath);
		}
	}
}

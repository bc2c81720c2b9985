// The quest pieces of a stage scene: UiQuest (objective panel and journal list) and QuestManager with its objective mark.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class Build
	{
		/// <summary>UiQuest with "root_questState" (txt_questTitle, txt_questState) and a journal root with its row prefab.</summary>
		public static UiQuest UiQuest(Transform parent)
		{
			var go = Ui("UiQuest", parent, false);
			var ui = go.AddComponent<UiQuest>();
			var state = Ui("root_questState", go.transform, false);
			Set(ui, "root_questState", state);
			Set(ui, "txt_questTitle", Text("txt_questTitle", state.transform));
			Set(ui, "txt_questState", Text("txt_questState", state.transform));
			Set(ui, "root_uiQuestLis", Ui("root_uiQuestLis", go.transform).transform);
			var li = Prefab("p_uiQuestLi");
			li.AddComponent<RectTransform>();
			Set(ui, "p_uiQuestLi", li.AddComponent<Text>());
			go.SetActive(true);
			return ui;
		}

		/// <summary>QuestManager with its quests and the "uiMarkCtrl_objective" child (awoken before the manager hides it).</summary>
		public static QuestManager QuestManager(Transform parent, List<Quest> quests)
		{
			var go = Go("QuestManager", parent);
			Go("uiMarkCtrl_objective", go.transform).AddComponent<UiMarkController>().displayedName = "Objective";
			go.SetActive(false);
			var qm = go.AddComponent<QuestManager>();
			qm.quests = quests;
			go.SetActive(true);
			return qm;
		}
	}
}

/*
 * Quest step definitions: a base with a title and dialogue, and five nested step kinds, each
 * holding a list of per-target Data entries that QuestManager reads.
 */
using System.Collections.Generic;
using static JLang;
using UnityEngine;

public abstract class QuestStep  {

	public Data title;
	public List<Data> dials;

	public class Kill : QuestStep {
		public class Data {
			public Actor actor;
			public int minLv;
			/// <summary>
			/// Kills needed; compared with the matching count in QuestS.cnts.
			/// </summary>
			public int targetCnt;
		}
		public List<Data> datas;
	}
	public class Gather : QuestStep {
		public class Data {
			public Thing thing;
			public int minLv;
			public int targetCnt;
		}
		public List<Data> datas;
	}
	public class MoveTo : QuestStep {
		public class Data {
			public string stageName;
			public Vector3 pos;
			/// <summary>
			/// The pawn must come strictly closer than this to reach pos.
			/// </summary>
			public float radius;
			public bool showPosMark;
		}
		public List<Data> datas;
	}
	public class TalkTo : QuestStep {
		public class Data {
			public Stage stage;
			public string actorName;

			public List<JLang.Data> dials;
		}
		public List<Data> datas;
	}
	public class SendTo : QuestStep {

		public class Data {
			public Stage stage;
			public string to;
			public Thing thing;
			public int minLv;
			public int targetCnt;
		}

		public List<Data> datas;
	}

	

}

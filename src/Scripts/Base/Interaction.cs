/*
 * Defines the behaviours an Interactable can run when a Controllable engages it. Each nested
 * subclass overrides Start to do one of these: open a dialog, open the trade or quest UI, move
 * items into the actor's inventory, board a ride, hold the object, or switch objects and events on
 * and off. Start receives both the target and the actor, and the base Start stores the target in
 * interactable. GetName gives the localized label for the option and returns an empty string by
 * default. Dialogs run as coroutines started on the Interactable's own MonoBehaviour.
 */
using UnityEngine;

using System.Collections.Generic;

public abstract class Interaction {

	public float requiredTime;
	public float interctionT;

	[HideInInspector] public Interactable interactable;
	/// <summary>
	/// When set, Talk.GetName returns this text instead of the default talk label; the other
	/// subclasses here do not read it.
	/// </summary>
	[HideInInspector] public JLang.Data overridedTitle; 

	/// <summary>
	/// The base only stores the target, so overrides that skip the base call (Board, Action,
	/// ToggleUnityEvent) leave interactable unset.
	/// </summary>
	public virtual void Start(Interactable _interactable, Controllable _ctrl){
		interactable = _interactable;
	}

	public virtual string GetName(){
		return string.Empty;
	}

	/// <summary>
	/// Plays the whole dials list as one dialog and hands actOnCoplete to the dialog coroutine
	/// along with the lines.
	/// </summary>
	public class Talk : Interaction{

        public List<JLang.Data> dials;

        public System.Action actOnCoplete;

        public override void Start (Interactable _interactable, Controllable _ctrl){
			base.Start (_interactable, _ctrl);

            Debug.Log("aaaaa?????"+_interactable.gameObject.name+"/"+dials.Count);

			// The coroutine is started on the Interactable rather than on the dialog UI, so it
			// runs on that object's MonoBehaviour.
			_interactable.StartCoroutine(Jui.ins.IEnum_showDialog(dials, actOnCoplete));
        }

		public override string GetName() {
			if (overridedTitle != null) {
				return overridedTitle.ToStr ();
			}

			return JLang.Get ("Talk", "대화하기");
		}
	}

	/// <summary>
	/// Plays one line picked at random. Random.Range with int bounds excludes the maximum, so 3
	/// entries give rand 0, 1 or 2, and an empty dials list makes dials[0] throw.
	/// </summary>
	public class TalkRandom : Interaction{

		public List<JLang.Data> dials;

		public override void Start (Interactable _interactable, Controllable _ctrl){
			base.Start (_interactable, _ctrl);

			// Wrapped in a one-item list because the dialog routine takes a list.
			List<JLang.Data> d = new List<JLang.Data> ();
			int rand = Random.Range (0, dials.Count);
			d.Add (dials [rand]);

			_interactable.StartCoroutine(Jui.ins.IEnum_showDialog(d));

		}

		public override string GetName() {
			return JLang.Get ("Talk", "대화하기");
		}
	}

	/// <summary>
	/// Opens the trade UI of the configured type for the Pawn on the interacted object;
	/// GetComponent yields null if that object has no Pawn, and null is passed on.
	/// </summary>
	public class Transaction: Interaction{

		public UiPlayer.Type type;

		public override void Start (Interactable _interactable, Controllable _ctrl){
			base.Start (_interactable, _ctrl);

			Pawn pawn = _interactable.GetComponent<Pawn> ();

			UiPlayer.ins.Show (type, pawn);
		}

		public override string GetName() {
			return JLang.Get ("Transaction", "거래하기");
		}
	}

	/// <summary>
	/// Built in code through the constructor with a quest, a step position and a UI mark; isIng
	/// chooses between the in-progress lines and the offer lines.
	/// </summary>
	public class Quest: Interaction{

		public global::Quest quest;
		public int stepIdx;
		public int stepElementIdx;
		public bool isIng;

		[HideInInspector] public UiMark uiMark;

		public Quest (global::Quest _quest, int _stepIdx, int _stepElementIdx, bool _isIng, UiMark _uiMark){
			quest = _quest;
			stepIdx = _stepIdx;
			stepElementIdx = _stepElementIdx;
			isIng = _isIng;
			uiMark = _uiMark;
		}

		public override void Start (Interactable _interactable, Controllable _ctrl){
			base.Start (_interactable, _ctrl);

			// The actor is cast to Pawn, so a Controllable of any other type throws
			// InvalidCastException here.
			Pawn pawn = (Pawn)_ctrl;

			// If the quest is already in progress, only the in-progress lines play and no popup
			// opens.
			if (isIng) {
				_interactable.StartCoroutine (Jui.ins.IEnum_showDialog (quest.info.dials_onIng));
			} else {
				// If the quest is not yet accepted, the offer lines play and the completion
				// callback opens the receive popup with this interaction, the pawn and the quest.
				_interactable.StartCoroutine (Jui.ins.IEnum_showDialog (quest.info.dials, () => {
					UiQuest.ins.ShowQuestPopup (UiQuest.QuestPopupMode.Receive, this, pawn, quest);
				}));
			}
		}

		public override string GetName() {
			// The label embeds the quest title in each language; for example, an English title
			// "Rescue" gives "Quest (Rescue)".
			return JLang.Get ("Quest (" + quest.info.title.en + ")", "퀘스트 (" + quest.info.title.ko + ")");
		}
	}

	public class Use: Interaction{
		
	}

	/// <summary>
	/// Moves items into the actor's inventory, which is the s.thingSs of a Pawn or a Ride. With a
	/// single thing set, it takes that thing, stacking onto an existing entry when allowed, and
	/// destroys the thing's object. Otherwise it adds a clone of every thingSs entry and destroys
	/// the Interactable itself.
	/// </summary>
	public class Take: Interaction{

        public Thing thing;
        public List<SlotItemS> thingSs;

		public override void Start (Interactable _interactable, Controllable _ctrl){
			base.Start (_interactable, _ctrl);

            // The toast is shown before any item lookup, so it still appears when the lookup below
            // fails.
            Jui.ins.ShowToast(Jui.Type.Notice, "Complete", 3f, false);

            if (thing)
            {
                SlotItemS thingS = (SlotItemS)thing.s.Clone();

                // Resolves the prefab by matching the cloned entry's path against the names of
                // ResourceManager's slot items.
                Thing t = (Thing)ResourceManager.ins.slotItems.Find(x => x.name == thingS.path);
                if (t)
                {
                    thingS.p = t;
                    thingS.uiSlotIdx = 1000;

                    List<SlotItemS> ss = null;

                    if (_ctrl is Pawn)
                        ss = ((Pawn)_ctrl).s.thingSs;
                    else if (_ctrl is Ride)
                        ss = ((Ride)_ctrl).s.thingSs;

                    // 스택 가능한 아이템
                    SlotItemS exist = ss.Find(x => x.path == thing.s.path);
                    // Stacks only when an entry with the same path exists and its prefab can
                    // stack, raising that entry's Quantity by one. Every other case, including a
                    // duplicate that cannot stack, adds a separate entry.
                    if (exist != null && ((Thing)exist.p).canStack)
                    {
                        ActorStatic.Get(exist.datas, ActorData.Type.Quantity).val++;
                    }
                    // 스택 불가능한 아이템 (무기 같은거)
                    else
                    {
                        ss.Add(thingS);
                    }

                    // Quest progress hears about the gather only after the item has been stored.
                    QuestManager.ins.OnThingGathered(thing, _ctrl);
                }
                else
                {
                    Debug.Log("Error - ResourceManager에 " + thingS.p + "가 업습니다.");
                    // A missing prefab returns before Destroy, so the object stays in the world.
                    return;
                }

                GameObject.Destroy(thing.gameObject);
            }
            else
            {
                // Each entry is resolved and added on its own, with no stacking check.
                for (int i = 0; i < thingSs.Count; i++)
                {
                    SlotItemS thingS = (SlotItemS)thingSs[i].Clone();

                    Thing t = (Thing)ResourceManager.ins.slotItems.Find(x => x.name == thingS.path);
                    if (t)
                    {
                        thingS.p = t;
                        thingS.uiSlotIdx = 1000;

                        Debug.Log("c");

                        if (_ctrl is Pawn)
                            ((Pawn)_ctrl).s.thingSs.Add(thingS);
                        else if (_ctrl is Ride)
                            ((Ride)_ctrl).s.thingSs.Add(thingS);
                    }
                    else
                    {
                        Debug.Log("Error - ResourceManager에 " + thingS.p + "가 업습니다.");
                        // A missing prefab stops the loop: entries added so far stay in the
                        // inventory and the Interactable is not destroyed.
                        return;
                    }
                }

                GameObject.Destroy(_interactable.gameObject);
            }
		}
	}

	public class Board: Interaction{

        [SerializeField] Ride ride;

        /// <summary>
        /// Hides the interactable. Only on the actor's local instance does it send Rpc_rideIn with
        /// the ride's view ID to all clients through the actor's view.
        /// </summary>
        public override void Start (Interactable _interactable, Controllable _ctrl){
			_interactable.Toggle (false);

			if (_ctrl.isLocal) {
				_ctrl.pView.RPC ("Rpc_rideIn", PhotonTargets.All, ride.pView.viewID);
			}
		}
	}

  
	public class Hold: Interaction{

		public float offsetFromCam = 3;

		public override void Start (Interactable _interactable, Controllable _ctrl){
			base.Start (_interactable, _ctrl);

			// Hands both the target and this interaction to the actor.
			_ctrl.Hold (_interactable, this);
		}

	}

	public class Action: Interaction{

		public UnityEngine.Events.UnityEvent e;

		public override void Start (Interactable _interactable, Controllable _ctrl){
			Debug.Log (_interactable.name + "/" + _ctrl.name);
		}

	}

	/// <summary>
	/// isOn holds the last applied state and is flipped before it is applied. So the first use with
	/// isOn false activates every object in gos, and the next use deactivates them.
	/// </summary>
	public class ToggleGameobjects: Interaction{

		public GameObject[] gos;
		public bool isOn;

		public override void Start (Interactable _interactable, Controllable _ctrl){
			base.Start (_interactable, _ctrl);

			isOn = !isOn;

			for (int i = 0; i < gos.Length; i++) {
				gos [i].SetActive (isOn);
			}
		}
	}

	/// <summary>
	/// Same flip-then-apply pattern as ToggleGameobjects, here setting enabled on each behaviour.
	/// </summary>
	public class ToggleMonobehaviors: Interaction{

		public MonoBehaviour[] mbs;
		public bool isOn;

		public override void Start (Interactable _interactable, Controllable _ctrl){
			base.Start (_interactable, _ctrl);

			isOn = !isOn;

			for (int i = 0; i < mbs.Length; i++) {
				mbs [i].enabled = isOn;
			}
		}
	}

    public class ToggleUnityEvent : Interaction
    {
        public bool isOn;
        public UnityEngine.Events.UnityEvent<Interactable> e_onOn;
        public UnityEngine.Events.UnityEvent<Interactable> e_onOff;

        /// <summary>
        /// Flips isOn and fires e_onOn or e_onOff with the interactable, alternating on each use.
        /// </summary>
        public override void Start(Interactable _interactable, Controllable _ctrl)
        {
            isOn = !isOn;
            if (isOn)
            {
                e_onOn.Invoke(_interactable);
            }
            else
            {
                e_onOff.Invoke(_interactable);
            }
        }
    }

	public class Serise: Interaction{

		public Interaction[] itrs;

		public override void Start (Interactable _interactable, Controllable _ctrl){
			base.Start (_interactable, _ctrl);

			Debug.Log ("스팀끄기..");
		}
	}
}

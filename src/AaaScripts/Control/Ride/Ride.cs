/*
 * Lets a pawn ride a vehicle and keeps the vehicle's saved state. RideS holds that state: level,
 * capacity, stats, item records, buffs, a data string and pose. GetIn puts the rider under the
 * ride's transform and hides it. For a local rider it also enables this component, hands local
 * input to the ride, shows the camera root and turns on rigidbody physics. GetOut undoes these
 * steps and must follow a GetIn, because it reads the rider that GetIn stored. Two inspector
 * buttons copy the slotItems list into s.thingSs or empty it.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RideS {
    /// <summary>
    /// Marked NonSerialized, so this link is never saved with the rest of RideS.
    /// </summary>
    [System.NonSerialized, UnityEngine.HideInInspector] public Ride p;

    public string pName;
    public int lv;
    public float capacity;
    public List<StatS> stats;
    public List<SlotItemS> thingSs;
    public List<BuffS> buffSs;
    public string data;

    [UnityEngine.HideInInspector] public UnityEngine.Vector3 pos;
    [UnityEngine.HideInInspector] public UnityEngine.Quaternion rot;
}

public class Ride : Controllable {
    [FullInspector.InspectorDivider, FullInspector.InspectorMargin(10)]
    [SerializeField, FullInspector.InspectorHeader("Ride")] private bool showRideInfo;

    [SerializeField] Transform root_getOut;
    [SerializeField] GameObject rootGo_staticCols;
    [SerializeField] GameObject rootGo_movingCols;

    public RideS s;

    [UnityEngine.HideInInspector] public Pawn rider;

    public UiRideHud hud;

    [FullInspector.InspectorHeader("Utility")]
    [SerializeField]
    [FullInspector.InspectorShowIf("showRideInfo"), FullInspector.InspectorDivider] List<SlotItem> slotItems;

    protected override void Awake() {
        base.Awake();
    }

    /// <summary>
    /// The rider is parented first so the zeroed local position and rotation place it exactly at
    /// the ride's origin; it is then deactivated while it rides.
    /// </summary>
    public virtual void GetIn(Pawn _rider) {
        this.rider = _rider;

        rider.tr.SetParent(tr);
        rider.tr.localPosition = Vector3.zero;
        rider.tr.localRotation = Quaternion.identity;
        rider.gameObject.SetActive(false);

        // A remote rider only gets parented and hidden; the ride's component, input, camera and
        // physics stay as they were.
        if(_rider.isLocal) {
            enabled = true;

            localInput.Activate(this);
            localInput.currentCam.camRoot.gameObject.SetActive(true);
            rg.isKinematic = false;
        }
    }

    /// <summary>
    /// Needs the rider set by GetIn; the rider is unparented before being moved so the exit pose is
    /// applied in world space.
    /// </summary>
    public virtual void GetOut() {
        this.rider.tr.SetParent(null);
        this.rider.tr.position = root_getOut.position;
        this.rider.tr.rotation = root_getOut.rotation;
        this.rider.gameObject.SetActive(true);

        if(this.rider.isLocal) {
            this.enabled = false;

            localInput.enabled = false;
            localInput.currentCam.camRoot.gameObject.SetActive(false);
            rg.isKinematic = true;

            // Input goes back to the rider's own localInput, not the ride's.
            this.rider.localInput.Activate(this.rider);
        }

        // Cleared last because every step above reads the rider.
        this.rider = null;
    }

    [FullInspector.InspectorButton]
    [FullInspector.InspectorShowIf("showRideInfo")]
    void UpdateThings() {
        for(int i = 0; i < slotItems.Count; i++) {
            SlotItem si = slotItems[i];
            SlotItemS siS = s.thingSs.Find((x) => x.path == si.name);

            if(siS != null) {
                print(siS.path);
                SlotItemS tmpSiS = si.s.Clone() as SlotItemS;
                tmpSiS.lv = siS.lv;
                tmpSiS.uiSlotIdx = siS.uiSlotIdx;
                // The button index is copied only when the clone carries BtnIdx data.
                if(ActorStatic.Get(tmpSiS.datas, ActorData.Type.BtnIdx) != null) {
                    ActorStatic.Get(tmpSiS.datas, ActorData.Type.BtnIdx).val = siS.GetBtnIdx();
                }
                // Written back at the matched record's index, so the list order stays the same.
                s.thingSs[s.thingSs.IndexOf(siS)] = tmpSiS;

            } else {
                s.thingSs.Add(si.s.Clone() as SlotItemS);
            }
        }
    }

    [FullInspector.InspectorShowIf("showRideInfo")]
    [FullInspector.InspectorButton]
    void ClearThings() {
        s.thingSs.Clear();
    }
}

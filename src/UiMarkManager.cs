/*
 * Creates marks from a per-type prefab table under its own transform and hands each one the
 * manager's camera and mode. Awake scales the transform by screen height over 720 and sets the
 * static instance. When the local controllable spawns, OnLocalCtrlSpawned points the canvas at the
 * new camera and has every UiMarkController set its mark again.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UiMarkManager : FullInspector.BaseBehavior<FullInspector.FullSerializerSerializer>
{
    [System.Serializable]
    public class UiMarkInfo
    {
        public UiMark uiMark;
        public bool isShowAlways;
        public Color color;
    }

    public static UiMarkManager ins;
    public UiMark.Mode mode;
    public bool showLocalCtrlMark;
    public Dictionary<UiMark.Type, UiMarkInfo> uiMarks;

    [HideInInspector]
    public Camera cam;

    Transform tr;

    protected override void Awake()
    {
        base.Awake();

        cv = GetComponentInParent<Canvas>();
        tr = transform;

        var resolRatio = (float)Screen.height / 720f;
        // At 1080 px high the scale is 1.5, keeping a 720-high layout in proportion.
        tr.localScale = new Vector3(resolRatio, resolRatio, 1);

        ins = this;
    }

    Canvas cv;

    public void OnLocalCtrlSpawned(Camera _cam, float dist = 10)
    {
        cam = _cam;
        cv.worldCamera = _cam;
        cv.planeDistance = dist;

        // reallocate existing mark
        foreach (var uiMark in FindObjectsOfType<UiMarkController>())
            uiMark.SetMark();
    }
    
    public UiMark AddUiMark(UiMarkController _ctrl, UiMark.Type _type)
    {
        // Types missing from the table get no mark and the caller receives null.
        if(!uiMarks.ContainsKey(_type))
            return null;

        var uiMark = Instantiate(uiMarks[_type].uiMark);
        JMethod.AttachTo(uiMark.gameObject, tr, Vector2.zero);
        uiMark.Init(cam, _ctrl, mode, uiMarks[_type].isShowAlways);
        return uiMark;
    }
}

/*
 * Shows a portal's stages as buttons cloned from p_btn_stage under root_btn_stages, labeled with
 * JLang.ToStr of each title. Every Toggle first shows or hides root and passes the button list to
 * JMethod.DestroyAndClear; a click closes the panel and calls SceneControl.ins.SetBg with the
 * stage name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 포탈의 스테이지 목록. 하나를 고르면 그 스테이지로 간다.
/// </summary>
public class UiPortal : MonoBehaviour
{
    public static UiPortal ins;

    [SerializeField] GameObject root;
    [SerializeField] Transform root_btn_stages;
    // 스테이지 버튼 (자식 Text에 스테이지 제목)
    [SerializeField] Button p_btn_stage;

    List<Button> btn_stages = new List<Button>();

    void Awake()
    {
        ins = this;
    }

    public void Toggle(bool _isOn, Portal _portal)
    {
        root.SetActive(_isOn);
        JMethod.DestroyAndClear(btn_stages);

        // Returns before _portal is read, so the click handler can pass null when closing.
        if (!_isOn)
            return;

        for (int i = 0; i < _portal.stages.Count; i++)
        {
            Stage stage = _portal.stages[i];

            Button btn = Instantiate(p_btn_stage);
            btn.gameObject.AttachTo(root_btn_stages, Vector3.zero, Vector3.zero, Vector3.one);
            btn.GetComponentInChildren<Text>().text = JLang.ToStr(stage.title);
            // stage is declared inside the loop, so each lambda captures its own stage, not the
            // last one.
            btn.onClick.AddListener(() =>
            {
                Toggle(false, null);
                SceneControl.ins.SetBg(stage.name);
            });
            btn_stages.Add(btn);
        }
    }
}

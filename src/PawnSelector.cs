/*
 * Runs the character selection and creation screens. ShowPawnSelect hides the title panel, turns
 * on the camera and the select panel, stores the mode and rebuilds the row list through UpdateLis.
 * TryAddNewCharacter switches to the create panel, and its coroutine builds display copies of
 * refPawns on the first visit and reuses them later. ShowSelectedPawn then shows the copy at
 * idx_ctrlToBeCreated with its name, description and stats, and the arrow clicks step that index.
 * Creating asks for a name, adds a duplicate of the shown pawn's data to the user's pawns, saves,
 * and returns to Select mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PawnSelector : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; UiCharacterLi uses it to rebuild the list after a delete.
    /// </summary>
    public static PawnSelector ins;

    public enum Mode { Select, View }

    [SerializeField] GameObject pn_pawnSelect;
    [SerializeField] GameObject pn_pawnCreate;

    // off
    [SerializeField] GameObject pn_title;
    [SerializeField] Text txt_title;
    [SerializeField] Button btn_addNewCharacter;

    public UiCharacterLi p_li;
    /// <summary>
    /// Rows are destroyed and rebuilt on every UpdateLis call.
    /// </summary>
    List<UiCharacterLi> i_lis;
    public Transform liRoot;

    #region Pawn Name
    [SerializeField] Text txt_pawnName;
    #endregion

    #region Pawn Description
    [SerializeField] Text txt_pawnDescription;
    #endregion

    #region Arrow Btn
    // 방향키 버튼
    [SerializeField] Button btn_pawnPrev;
    [SerializeField] Button btn_pawnNext;
    #endregion

    #region Pawn 3D display
    [SerializeField] List<Pawn> refPawns;
    /// <summary>
    /// Filled on the first visit to the create screen and reused after that.
    /// </summary>
    List<Pawn> ins_pawns = new List<Pawn>();

    [SerializeField] Transform root_3d;
    #endregion

    void Awake()
    {
        i_lis = new List<UiCharacterLi>();
        ins = this;
    }
    
    [SerializeField] Transform cam;

    public void ShowPawnSelect(Mode _mode, List<PawnS> pawnSs)
    {
        if (pn_title == null)
        {
            // GameObject.Find only finds active objects, so this lookup works only while the title
            // panel is still active.
            pn_title = GameObject.Find("pn_title");
        }
        pn_title.SetActive(false);

        // 카메라 적용
        cam.gameObject.SetActive(true);

        // show pawn select
        pn_pawnSelect.SetActive(true);
        // Must be set before UpdateLis, which switches on mode and passes it to every row.
        mode = _mode;
        UpdateLis(pawnSs);
    }
    
    // 캐릭 리스트 업데이트
    public void UpdateLis(List<PawnS> pawnSs)
    {
        switch (mode)
        {
            case Mode.Select:
                // 캐릭터 최대 수 5개까지
                if (User.ins.s.pawns.Count >= 5)
                {
                    btn_addNewCharacter.gameObject.SetActive(false);
                }
                else
                {
                    btn_addNewCharacter.gameObject.SetActive(true);
                }

                txt_title.text = JLang.Get("Select a character", "캐릭터를 선택하세요.");
                break;
            case Mode.View:
                btn_addNewCharacter.gameObject.SetActive(false);
                txt_title.text = JLang.Get("Connected Character list", "현재 접속중인 캐릭터");
                break;
        }
        
        // 기존 i_li 삭제
        for (int i = 0; i < i_lis.Count; i++)
        {
            // Destroy takes effect at the end of the frame, while Clear drops the references right
            // away.
            Destroy(i_lis[i].gameObject);
        }
        i_lis.Clear();

        // 림 생성
        for (int i = 0; i < pawnSs.Count; i++)
        {
            var li = Instantiate(p_li);
            JMethod.AttachTo(li.gameObject, liRoot, Vector3.zero, Vector3.zero, Vector3.one);
            li.Init(pawnSs[i], mode);

            i_lis.Add(li);
        }
    }

    // 캐릭터 추가 버튼 눌룰때
    public void TryAddNewCharacter()
    {
        StartCoroutine("IEnum_tryAddNewCharacter");
    }

    IEnumerator IEnum_tryAddNewCharacter()
    {
        pn_pawnSelect.SetActive(false);
        pn_pawnCreate.SetActive(true);
        root_3d.gameObject.SetActive(true);

        // local var setting
        if (ins_pawns.Count == 0)
        {
            for (int i = 0; i < refPawns.Count; i++)
            {
                // instantiate
                var go_pawn = Instantiate(refPawns[i]);
                // Disabling the Pawn component and making the rigidbody kinematic keeps the copy
                // from running its update logic or moving under physics.
                go_pawn.enabled = false;
                go_pawn.rg.isKinematic = true;
                // New copies are placed at (0, 100, 0) under root_3d.
                var tr = JMethod.AttachTo(go_pawn.gameObject, root_3d, new Vector3(0, 100, 0), Vector3.zero, Vector3.one);
                var lod = tr.GetComponentInChildren<LODGroup>();

                // 3d mesh 적용
                for (int j = 1; j < lod.GetLODs().Length; j++)
                {
                    for (int k = 0; k < lod.GetLODs()[j].renderers.Length; k++)
                    {
                        lod.GetLODs()[j].renderers[k].gameObject.SetActive(false);
                    }
                }
                lod.enabled = false;
                ins_pawns.Add(go_pawn);
            }
            
            // Waits one frame only after building the copies.
            yield return null;
        }
        else
        {
            for (int i = 0; i < ins_pawns.Count; i++)
            {
                ins_pawns[i].gameObject.SetActive(false);
                // On later visits every copy is hidden and moved back to the origin.
                ins_pawns[i].tr.position = Vector3.zero;
            }
        }

        // Every visit starts from the first pawn.
        idx_ctrlToBeCreated = 0;
        ShowSelectedPawn();
    }

    /// <summary>
    /// Arrow Method
    /// </summary>
    int idx_ctrlToBeCreated;

    Mode mode;

    void ShowSelectedPawn()
    {
        for (int i = 0; i < ins_pawns.Count; i++)
        {
            // Only the copy at the current index stays active.
            ins_pawns[i].gameObject.SetActive(i == idx_ctrlToBeCreated);
        }

        // 이름 바꿈
        var ctrlToBeShow = ins_pawns[idx_ctrlToBeCreated];
        txt_pawnName.text = JLang.ToStr(ctrlToBeShow.fullName);
        txt_pawnDescription.text = JLang.ToStr(ctrlToBeShow.description);

        // Recomputes statSs from statRs before listing them; each stat becomes a "- " line after a
        // blank line under the description.
        ctrlToBeShow.s.statSs = StatStatic.UpdateStatSs(ctrlToBeShow.s.statSs, ctrlToBeShow.statRs);
        string desText = "\n";
        for (int i = 0; i < ctrlToBeShow.s.statSs.Count; i++)
        {
            var cStatS = ctrlToBeShow.s.statSs[i];
            desText += ("\n- " + StatStatic.GetStatString(cStatS, 1));
        }
        
        txt_pawnDescription.text += desText;

        // Example with 3 pawns: index 0 shows only next, index 1 shows both, index 2 (greater than
        // 3 - 2) shows only prev.
        if (idx_ctrlToBeCreated < 1)
        {
            btn_pawnPrev.gameObject.SetActive(false);
            btn_pawnNext.gameObject.SetActive(true);
        }
        else if (idx_ctrlToBeCreated > ins_pawns.Count - 2)
        {
            btn_pawnPrev.gameObject.SetActive(true);
            btn_pawnNext.gameObject.SetActive(false);
        }
        else
        {
            btn_pawnPrev.gameObject.SetActive(true);
            btn_pawnNext.gameObject.SetActive(true);
        }
    }

    public void OnClick_createPawn()
    {        
        // The callback runs with the entered name and finishes creation.
        Jui.ins.ShowInputField("aaa", InputField.ContentType.Name, 3, 10, (str) =>
        {
            var pawnS = ins_pawns[idx_ctrlToBeCreated].s.Duplicate();
            pawnS.name = str;
            // The new pawn goes to the end of the list; it is saved and then the list is rebuilt
            // in Select mode.
            User.ins.s.pawns.Add(pawnS);
            User.ins.SaveAllAndSync();
            pn_pawnCreate.SetActive(false);
            root_3d.gameObject.SetActive(false);
            ShowPawnSelect(Mode.Select, User.ins.s.pawns);
        });
    }

    public void OnClick_createPawn_cancle()
    {
        pn_pawnCreate.SetActive(false);
        root_3d.gameObject.SetActive(false);
        ShowPawnSelect(Mode.Select, User.ins.s.pawns);
    }

    // 화살표 버튼 눌렀을때 이전 Ctrl 엔
    public void OnClick_showPawnToBeCreated_prev()
    {
        // The index stays in range only because ShowSelectedPawn hides prev at 0 and next at the
        // last index.
        idx_ctrlToBeCreated--;
        ShowSelectedPawn();
    }

    // 화살표 버튼 눌렀을때 다음 Ctrl 엔
    public void OnClick_showPawnToBeCreated_next()
    {
        idx_ctrlToBeCreated++;
        ShowSelectedPawn();
    }
}

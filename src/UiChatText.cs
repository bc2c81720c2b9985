using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiChatText : MonoBehaviour
{
    [SerializeField]
    private Text txt_chat;

    #region 텍스트 파싱 관련
    // 채팅 워드 분별
    List<string> msgs = new List<string>();
    #endregion

    #region 채팅 출력 내용들 관리

    public void AddMsg(string _msg)
    {
        msgs.Add(_msg);
        // The oldest message is dropped once the count reaches 5, so at most four lines are shown.
        if (msgs.Count >= 5)
        {
            msgs.RemoveAt(0);
        }

        // 새로운 msgs를 출력하기 위해 이전 내용을 초기화
        txt_chat.text = string.Empty;

        // msgs 출력
        for (int i = 0; i < msgs.Count; i++)
        {
            // Newlines go only between messages, never before the first or after the last.
            if (i == 0)
            {
                txt_chat.text += msgs[i];
            }
            else
            {
                txt_chat.text += ("\n" + msgs[i]);
            }
        }
    }

    public void Clear()
    {
        msgs.Clear();

        // 새로운 msgs를 출력하기 위해 이전 내용을 초기화
        txt_chat.text = string.Empty;
    }
    #endregion
}

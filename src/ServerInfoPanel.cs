/*
 * A looping coroutine refreshes txt_info every 2 s. Inside the Photon lobby it shows the player
 * count on the server, the player count in rooms and the best region code; otherwise it shows a
 * disconnected line. Toggle_changeServer sets the best cloud server to the US region whatever isOn
 * is.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ServerInfoPanel : MonoBehaviour
{
    public Text txt_info;

    void Start()
    {
        StartCoroutine("IEnum_update");
    }

    IEnumerator IEnum_update()
    {
        // The title is built once, outside the loop.
        string title = JLang.Get("Status >>", "접속현황 >>");


        while (true)
        {
            if (PhotonNetwork.insideLobby)
            {
                string total = JLang.Get("Player in Server : ", "총 접속자수 : ") + PhotonNetwork.countOfPlayers;
                string game = JLang.Get("Player on Gaming : ", "게임중 플레이어 : ") + PhotonNetwork.countOfPlayersInRooms;
                string server = "Sever : " + PhotonHandler.BestRegionCodeInPreferences;

                txt_info.text = title + "\n" + total + "\n" + game + "\n" + server;
            }
            else
            {
                txt_info.text = title + "\n" + JLang.Get("Disconnected", "접속중지");
            }

            // Without this wait the endless loop would never yield.
            yield return new WaitForSeconds(2f);
        }
    }

    public void Toggle_changeServer(bool isOn)
    {
        PhotonNetwork.OverrideBestCloudServer(CloudRegionCode.us);
    }
}

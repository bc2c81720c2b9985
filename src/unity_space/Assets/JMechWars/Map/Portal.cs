/*
 * Interactable that either switches the room background straight to its only stage or opens the
 * portal UI to choose among several.
 */
using System.Collections.Generic;
using UnityEngine;

public class Portal : Interactable
{
    public List<Stage> stages;
    public Transform entrance;
    public Transform exit;

    public override void OnInteract(Controllable _ctrl)
    {
        // Only exactly one stage takes the direct path; zero stages falls through to the selection
        // UI just like several do.
        if (stages.Count == 1)
        {
            if (PhotonNetwork.inRoom)
            {
                // The switch happens only inside a Photon room, and is keyed by the stage's name.
                SceneControl.ins.SetBg(stages[0].name);
            }
            else
            {
                print("게임룸 안이 아님...");
            }
        }
            
        else
        {
            UiPortal.ins.Toggle(true, this);
        }
    }
}

/*
 * Keeps a networked PawnHuman in sync over Photon. The owning client writes the body's pose,
 * animator parameters and look angle on each serialize tick. Other clients read the values back in
 * the same order, switch off the local PawnHuman and PawnHumanAi, and interpolate the rigidbody
 * toward the last received pose while stepping the animator at a fixed rate. Two RPCs hand bullet
 * shots to the weapon in slot 0.
 */
using UnityEngine;

public class PawnHumanNet : MonoBehaviour
{
    Vector3 latestCorrectPos;                 // We lerp towards this
    Vector3 onUpdatePos;                      // Update position for lerp
    Quaternion latestCorrectRot;              // We lerp towards this
    Quaternion onUpdateRot;                   // Update rotation for lerp
    float fraction;
    PhotonView pView;
    PawnHuman human;
    PawnHumanAi ai;
    Rigidbody rg;
    Animator anim;
    float t_animUpdate;
    float hp;
    Vector3 pos;
    Quaternion rot;
    int type;
    float moveX, moveY, posY, tJump;
    float lookAngX;


    void Awake()
    {
        rg = GetComponent<Rigidbody>();
        anim = GetComponentInChildren<Animator>();
        pView = GetComponent<PhotonView>();
        human = GetComponent<PawnHuman>();
        ai = GetComponent<PawnHumanAi>();
        latestCorrectPos = rg.position;
        onUpdatePos = rg.position;
        latestCorrectRot = rg.rotation;
        onUpdateRot = rg.rotation;
    }

    void Update()
    {
        if (!PhotonNetwork.inRoom)
            return;
        // Remote copies are driven only by received data, so local control and AI are kept
        // disabled.
        if (!pView.isMine)
        {
            human.enabled = false;
            ai.enabled = false;
            // fraction grows by 0.15 per frame and Lerp clamps at 1, so the body reaches the
            // received pose after 7 frames (7*0.15=1.05) and holds there until the next packet.
            fraction += 0.15f;
            rg.MovePosition(Vector3.Lerp(onUpdatePos, latestCorrectPos, fraction));
            rg.MoveRotation(Quaternion.Lerp(onUpdateRot, latestCorrectRot, fraction));
            t_animUpdate += Time.deltaTime;
            // Animation advances in fixed 0.04 s ticks, which is every third frame at 60 fps;
            // resetting the timer drops any leftover time.
            if (t_animUpdate < 0.04f)
                return;
            t_animUpdate = 0;
            human.anim.Update(0.04f);
            human.UpdateSpineAndCam(0.04f);
        }
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            pos = human.body.tr.position;
            rot = human.body.tr.rotation;
            type = anim.GetInteger(AnimParam.type);
            moveX = anim.GetFloat(AnimParam.moveX);
            moveY = anim.GetFloat(AnimParam.moveY);
            posY = anim.GetFloat(AnimParam.posY);
            tJump = anim.GetFloat(AnimParam.tJump);
            lookAngX = human.lookAngX;
            // The read branch must follow this exact field order, or values land in the wrong
            // variables.
            stream.Serialize(ref hp);
            stream.Serialize(ref pos);
            stream.Serialize(ref rot);
            stream.Serialize(ref type);
            stream.Serialize(ref moveX);
            stream.Serialize(ref moveY);
            stream.Serialize(ref posY);
            stream.Serialize(ref tJump);
            stream.Serialize(ref lookAngX);
        }
        else
        {
            stream.Serialize(ref hp);
            stream.Serialize(ref pos);
            stream.Serialize(ref rot);
            stream.Serialize(ref type);
            stream.Serialize(ref moveX);
            stream.Serialize(ref moveY);
            stream.Serialize(ref posY);
            stream.Serialize(ref tJump);
            stream.Serialize(ref lookAngX);
            // Lerp에 사용할 값 설정
            latestCorrectPos = pos;
            latestCorrectRot = rot;
            // Interpolation starts from where the rigidbody is now, so a new packet does not snap
            // the body back.
            onUpdatePos = rg.position;
            onUpdateRot = rg.rotation;
            // Anim 설정
            anim.SetInteger(AnimParam.type, type);
            anim.SetFloat(AnimParam.moveX, moveX);
            anim.SetFloat(AnimParam.moveY, moveY);
            anim.SetFloat(AnimParam.posY, posY);
            anim.SetFloat(AnimParam.tJump, tJump);
            human.lookAngX = lookAngX;
            // Lerp 값 초기화
            fraction = 0;
        }
    }

    /// <summary>
    /// Runs on each client that receives it and replays the shot on the weapon held in slot 0.
    /// </summary>
    [PunRPC]
    void Rpc_shotOneBullet(float _dmg, float _crtRate, Vector3 _pos, Quaternion _rot)
    {
        ((WeaponHuman)human.btnThings[0]).OnRpc_shotOneBullet(_dmg, _crtRate, _pos, _rot);
    }


    [PunRPC]
    void OnRpc_shotMutipleBullets(float _dmg, float _crtRate, Vector3 _pos, Quaternion _rot, int _shotCnt, float _randAngOffset)
    {
        ((WeaponHuman)human.btnThings[0]).OnRpc_shotMutipleBullets(_dmg, _crtRate, _pos, _rot, _shotCnt, _randAngOffset);
    }
}

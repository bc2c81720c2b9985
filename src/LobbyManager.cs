/*
 * Runs the lobby's ride showroom. On start it loads each ride prefab listed by the ride shop pawn
 * from Resources and shows the first one. The next and previous buttons step through that list,
 * instantiating a ride the first time it is shown and reactivating the cached instance after that,
 * with one ride active at a time. While a ride is selected, LateUpdate orbits the camera around
 * it. Other buttons open the player UI for the selected ride or trigger the single and multiplayer
 * portals with the user's pawn.
 */
using UnityEngine;
using System.Collections.Generic;

public class LobbyManager : MonoBehaviour
{
    public UiPlayer uiPlayer;

    public Pawn pawn_thingsShop;
    public Pawn pawn_ridesShop;

    public Ride selectedRide;
    /// <summary>
    /// Instances created so far, reused instead of being instantiated again; they are looked up by
    /// data or by English full name.
    /// </summary>
    List<Ride> rides = new List<Ride>();
    public Portal portal_single;
    public Portal portal_multi;

    [SerializeField]
    Transform camTr;
    [SerializeField]
    float angX;
    [SerializeField]
    float angY;

    void Start()
    {
        // Prefabs must be resolved before ShowRides, which instantiates entry 0, so the list needs
        // at least one entry.
        foreach (var rideS in pawn_ridesShop.s.rideSs)
            rideS.p = Resources.Load<Ride>(rideS.pName);
        ShowRides(pawn_ridesShop.s.rideSs);
    }

    void LateUpdate()
    {
        if (selectedRide)
        {
            if (Input.GetMouseButton(0))
            {
                // Dragging with the left button turns pitch and yaw by mouse axis times 300 per
                // second, with pitch held between 0 and 50 degrees. With no drag the camera yaws 5
                // degrees per second.
                angX -= Input.GetAxis("Mouse Y") * Time.deltaTime * 300.0f;
                angY += Input.GetAxis("Mouse X") * Time.deltaTime * 300.0f;
                angX = Mathf.Clamp(angX, -0.0f, 50.0f);
            }
            else
            {
                angY += Time.deltaTime * 5.0f;
            }

            // The camera sits 18 units back along the orbit direction in the ride's space and
            // looks at a point 1 unit below the ride. For example, angX 0 and angY 0 put it 18
            // units along the ride's local -Z.
            camTr.position = selectedRide.tr.position + selectedRide.tr.rotation * Quaternion.Euler(angX, angY, 0.0f) * new Vector3(0.0f, 0.0f, -18.0f);
            camTr.rotation = Quaternion.LookRotation(selectedRide.tr.position + Vector3.up * -1f - camTr.position);
        }
    }

    void ShowRides(List<RideS> _rideSs)
    {
        var rideS = _rideSs[0];
        // An instance matching the first entry's data is reactivated; otherwise a new one is
        // created, cached and assigned to User.ins.ride.
        var rider = rides.Find(x => x.s == _rideSs[0]);
        if (rider == null)
        {
            selectedRide = Instantiate(rideS.p);
            selectedRide.s.p = rideS.p;
            rides.Add(selectedRide);

            print("나의 라이드일 경우에 Userㅇ 등록");
            User.ins.ride = selectedRide;
        }
        else
        {
            rider.gameObject.SetActive(true);
            selectedRide = rider;
        }
    }


    #region UI 버튼 반응.

    public void OnClick_pawnsShop()
    {
        print("a");
    }

    public void OnClick_rideShop()
    {
        print("aa");
    }

    public void OnClick_thingsShop()
    {
        uiPlayer.Init(selectedRide);
        uiPlayer.Show(UiPlayer.Type.Transaction, pawn_thingsShop);
    }

    public void OnClick_upgrade()
    {
        uiPlayer.Init(selectedRide);
        uiPlayer.Show(UiPlayer.Type.RepairAndUpgrade);
    }

    public void OnClick_showRideDetail()
    {
        uiPlayer.Init(selectedRide);
        uiPlayer.Show(UiPlayer.Type.Ride);
    }

    public void OnClick_nextRide()
    {
        print("next/" + pawn_ridesShop.s.rideSs.Count + "/" + selectedRide.s.p.fullName.en);
        // The current index is found by English full name, so two entries sharing a name resolve
        // to the first. Stepping stops at the last entry: with three rides and idx 2, nothing
        // changes.
        var idx = pawn_ridesShop.s.rideSs.FindIndex(x => x.p.fullName.en == selectedRide.s.p.fullName.en);

        if (idx < pawn_ridesShop.s.rideSs.Count - 1)
        {
            // The current ride is hidden before the next is found or created, keeping only one
            // visible.
            selectedRide.gameObject.SetActive(false);
            var rider = rides.Find(x => x.fullName.en == pawn_ridesShop.s.rideSs[idx + 1].p.fullName.en);

            if (rider == null)
            {
                selectedRide = Instantiate(pawn_ridesShop.s.rideSs[idx + 1].p);
                selectedRide.s.p = pawn_ridesShop.s.rideSs[idx + 1].p;
                rides.Add(selectedRide);
            }
            else
            {
                rider.gameObject.SetActive(true);
                selectedRide = rider;
            }

        }
        else
        {
            print("max");
        }
    }

    public void OnClick_prevRide()
    {
        print("prev");
        var idx = pawn_ridesShop.s.rideSs.FindIndex(x => x.p.fullName.en == selectedRide.s.p.fullName.en);

        // Mirrors the next-ride step; at index 0 nothing changes.
        if (idx > 0)
        {
            selectedRide.gameObject.SetActive(false);
            var rider = rides.Find(x => x.fullName.en == pawn_ridesShop.s.rideSs[idx - 1].p.fullName.en);

            if (rider == null)
            {
                selectedRide = Instantiate(pawn_ridesShop.s.rideSs[idx - 1].p);
                selectedRide.s.p = pawn_ridesShop.s.rideSs[idx - 1].p;
                rides.Add(selectedRide);
            }
            else
            {
                rider.gameObject.SetActive(true);
                selectedRide = rider;
            }
        }
        else
        {
            print("min");
        }
    }

    public void OnClick_single()
    {
        portal_single.OnInteract(User.ins.pawn);
    }

    public void OnClcik_multi()
    {
        portal_multi.OnInteract(User.ins.pawn);
    }

    #endregion
}

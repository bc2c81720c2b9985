/*
 * Base for ground AI pawns: it caches components, derives the opposing faction, and keeps a flag
 * saying whether this client should run the AI. Subclasses fill the shared corners list through
 * CalcPath and pick targets through FindEnemy. The fsm and attack hooks do nothing here and are
 * meant to be overridden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FullInspector;

public class PawnAi : MonoBehaviour
{
    protected Pawn pawn;
    protected Transform tr;
    protected Rigidbody rg;

    public Pawn target;
    protected Vector3 relDir;
    protected Vector3 relMove;
    protected Vector3 relLook;
    protected Faction enemyFaction;

    protected Vector3 aimPos;

    public bool isEnable = false;
    protected List<Vector3> corners = new List<Vector3> ();

    protected virtual void Awake () {
        tr = transform;
        rg = GetComponent<Rigidbody> ();
        pawn = GetComponent<Pawn> ();
    }

    protected virtual void Start () {
        // A Friendly pawn treats Hostile as its enemy, and any other faction treats Friendly as
        // its enemy.
        enemyFaction = pawn.s.faction == Faction.Friendly ? Faction.Hostile : Faction.Friendly;
        StartCoroutine ("IEnum_checkIsEnable");
    }

    protected virtual void FixedUpdate () {
        
    }

    protected virtual IEnumerator IEnum_fsm() {
        yield return null;
    }

    protected virtual IEnumerator IEnum_attack() {
        yield return null;
    }

    protected virtual IEnumerator IEnum_checkIsEnable() {
        var wait = new WaitForSeconds (1f);
        while (true) {
            // The flag is re-polled every second. In a connected, non-offline session it is true
            // only on the master client, so one client drives each pawn.
            isEnable = PhotonNetwork.isMasterClient || PhotonNetwork.offlineMode || !PhotonNetwork.connected;
            yield return wait;
        }
    }

    protected virtual void Toggle_findTarget(bool isOn, float interval = 1f) {
        if (isOn)
            StartCoroutine ("IEnum_findTarget", interval);
        else
            StopCoroutine ("IEnum_findTarget");
    }

    /// <summary>
    /// On each tick, a held target is dropped with 50% chance, and with no target a search runs
    /// with 50% chance, so targets are re-picked repeatedly rather than kept.
    /// </summary>
    protected virtual IEnumerator IEnum_findTarget(float interval) {
        while (true) {
            if (target) {
                if (Random.Range (0f, 1f) < 0.5f) {
                    target = null;
                }
            } else {
                if (Random.Range (0f, 1f) < 0.5f) {
                    target = FindEnemy ();
                }
            }
            yield return new WaitForSeconds (interval);
        }
    }

    /// <summary>
    /// The search overlaps a sphere limited by layer mask 256 and keeps the nearest qualifying
    /// pawn. It also writes target, and returns null when nothing qualifies.
    /// </summary>
    protected virtual Pawn FindEnemy(float scanRadius = 30f) {
        target = null;
        Collider[] cols = Physics.OverlapSphere (rg.position, scanRadius, 256);
        float minDist = 9999f;

        for (int i = 0 ; i < cols.Length ; i++) {
            var _pawn = cols [i].GetComponent<Pawn> ();
            if (_pawn != pawn) {
                // A hit counts only if its faction differs from our own and is either our enemy
                // faction or Hostile. For example, a Hostile pawn accepts only Friendly ones.
                if (_pawn.s.faction != pawn.s.faction && (_pawn.s.faction == enemyFaction || _pawn.s.faction == Faction.Hostile)) {
                    float dist = Vector3.Distance (rg.position, _pawn.rg.position);
                    if (dist < minDist) {
                        target = _pawn;
                        minDist = dist;
                    }
                }
            }
        }
        return target;
    }

    /// <summary>
    /// The goal is moved by a random horizontal offset of length offset, which spreads pawns
    /// heading to the same spot. For example, offset 3 lands the goal 3 units from pos in a random
    /// direction.
    /// </summary>
    protected virtual void CalcPath(Vector3 pos, float offset) {
        var npath = new UnityEngine.AI.NavMeshPath ();
        var p0 = tr.position;
        var p3 = pos;
        var rnd = new Vector3 (Random.Range (-1f, 1f), 0f, Random.Range (-1f, 1f));
        UnityEngine.AI.NavMesh.CalculatePath (p0, p3 + rnd.normalized * offset, 5, npath);

        corners.Clear ();
        Debug.DrawLine (tr.position, pos, Color.green, 1f);
        // Starting at index 1 skips the path's first corner, the starting point, so corners[0] is
        // the first point to walk toward.
        for (int i = 1 ; i < npath.corners.Length ; i++) {
            corners.Add (npath.corners [i]);
        }
    }
}

/*
 * Builds the stat list for a pawn. It shows the unspent points, destroys the previous rows, and
 * creates one row per stat with its name, its level and an up button. Pressing up spends a point,
 * raises that stat's level, then rebuilds every row from the pawn's own stat list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UiStat : MonoBehaviour
{
    public static UiStat ins;
    public GameObject p_uiStatLi;
    public Transform uiStatLiRoot;
    [SerializeField]
    private Text txt_availableStat;
    private List<GameObject> i_uiStatLis;
    private delegate void OnStatPointChanged( int statPoint );
    private OnStatPointChanged onStatPointChanged;

    private void Awake()
    {
        i_uiStatLis = new List<GameObject>();
        ins = this;
    }
    public void SetUiStatListItems( Pawn _pawn, List<StatS> stats )
    {
        if( _pawn.s.skillPoint > 0 )
        {
            txt_availableStat.text = _pawn.s.skillPoint + " point";
        }
        else
        {
            txt_availableStat.text = string.Empty;
        }
        // Old rows are destroyed before the rebuild, otherwise each click would stack a second
        // copy of the list.
        JMethod.DestroyAndClear( i_uiStatLis );
        for( int i = 0; i < stats.Count; i++ )
        {
            GameObject uiStatLiGo = GameObject.Instantiate( p_uiStatLi );
            i_uiStatLis.Add( uiStatLiGo );
            Transform tr = JMethod.AttachTo( uiStatLiGo, uiStatLiRoot, Vector2.zero );
            Text txt_statName = tr.FindChild( "txt_stat" ).GetComponent<Text>();
            txt_statName.text = StatStatic.GetStatString( stats[i], 1 );
            Text txt_statLv = tr.FindChild( "txt_lv" ).GetComponent<Text>();

            // A fresh local on each iteration gives every button's closure its own stat type.
            StatType type = stats[i].t;
            tr.Find( "btn_statUp" ).GetComponent<Button>().onClick.AddListener( () => SetStatVal( _pawn, type.ToString(), 1 ) );
            switch( type )
            {
                case StatType.None:
                    txt_statLv.text = "-";
                    // None rows show "-" and hide their button, so the listener added above cannot
                    // be clicked.
                    tr.Find( "btn_statUp" ).gameObject.SetActive( false );
                    break;
                default:
                    txt_statLv.text = stats[i].l.ToString();
                    break;
            }
        }
    }

    private void UpdateUiStatListItem( Pawn pawn, string statName )
    {
        GameObject uiStatLiGo = GameObject.Instantiate( p_uiStatLi );
        i_uiStatLis.Add( uiStatLiGo );
        Transform tr = JMethod.AttachTo( uiStatLiGo, uiStatLiRoot, Vector2.zero );
        Text txt_statName = tr.FindChild( "txt_stat" ).GetComponent<Text>();
        txt_statName.text = statName + " : " + GetStatVal( pawn, statName );

        Button btn = tr.GetComponentInChildren<Button>();
    }

    private int GetStatVal( Pawn pawn, string statName )
    {
        return 0;
    }

    private void SetStatVal( Pawn pawn, string statName, int deltaVal )
    {
        // With no points left nothing changes. With 1 point and a delta of 1, the points drop to 0
        // and the level rises by 1.
        if( pawn.s.skillPoint <= 0 ) return;
        pawn.s.skillPoint -= deltaVal;
        // The stat is matched by its enum name, the same string the button passes in.
        pawn.s.statSs.Find( x => x.t.ToString() == statName ).l += deltaVal;
        // The rows are rebuilt from pawn.s.statSs, so the list shows the updated levels.
        SetUiStatListItems( pawn, pawn.s.statSs );
    }
}

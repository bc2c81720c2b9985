/*
 * Provides Inspector buttons for editing save data. They copy the pawn's state into the user's
 * first pawn slot, wipe PlayerPrefs, and bring the pawn's item states in line with the first list
 * in thingss. The sync drops states whose path matches no item name there, then refreshes or adds
 * one state per listed item.
 */
using UnityEngine;
using System.Collections.Generic;
using FullInspector;

public class GameUtility : BaseBehavior<FullSerializerSerializer>
{
    [SerializeField]
    private User user;
    [SerializeField]
    private Pawn pawn;
    [SerializeField]
    private List<List<SlotItem>> thingss;
    [SerializeField]
    private List<List<SlotItem>> skillss;

    [InspectorButton]
    public void ReplacePawnS0OfUser()
    {
        user.s.pawns[0] = pawn.s.Duplicate();
    }
    [InspectorButton]
    public void DeleteAllSaves()
    {
        PlayerPrefs.DeleteAll();
    }

    [InspectorButton]
    void UpdateThings()
    {
        // Removes states whose path matches no item name in thingss[0], so items taken off that
        // list also leave the pawn.
        pawn.s.thingSs.RemoveAll( x => !thingss[0].Exists( si => si.name == x.path ) );

        UpdateSiSs( thingss[0], pawn.s.thingSs );
    }

    void UpdateSiSs( List<SlotItem> _sis, List<SlotItemS> _toSiSs )
    {
        for( int i = 0; i < _sis.Count; i++ )
        {
            SlotItem si = _sis[i];

            // Each item is matched to an existing state by comparing the item name with the
            // state's path.
            SlotItemS fs = _toSiSs.Find( x => x.path == si.name );

            if( fs != null )
            {
                print( fs.path );
                // A fresh clone of the item's default state keeps the old level, slot index and,
                // when present, the button index, so it picks up current definition data without
                // losing placement.
                SlotItemS newFs = (SlotItemS)si.s.Clone();
                newFs.lv = fs.lv;
                newFs.uiSlotIdx = fs.uiSlotIdx;
                if (ActorStatic.Get( newFs.datas, ActorData.Type.BtnIdx ) != null)
                {
                    ActorStatic.Get( newFs.datas, ActorData.Type.BtnIdx ).val = fs.GetBtnIdx();
                }

                // The state is replaced in place, so list order is kept. Items with no matching
                // state are appended at the end.
                _toSiSs[_toSiSs.IndexOf( fs )] = newFs;
            }
            else
            {
                _toSiSs.Add( (SlotItemS)si.s.Clone() );
            }
        }
    }
}

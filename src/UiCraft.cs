/*
 * Holds references to a tool slot and an ingredient slot alongside a craft button handler.
 */
using UnityEngine;

public class UiCraft : MonoBehaviour
{
    public UiSlot uiSlot_tools;
    public UiSlot uiSlot_ingredients;

    public void OnClick_craft()
    {

    }
}

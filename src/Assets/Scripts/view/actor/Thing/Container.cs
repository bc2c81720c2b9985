/*
 * An Interactable that holds a list of slot item records in thingSs.
 */
using UnityEngine;
using System.Collections.Generic;

public class Container : Interactable
{
	public List<SlotItemS> thingSs;
}

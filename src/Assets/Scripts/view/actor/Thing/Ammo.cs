/*
 * A Thing that carries the Shot which WeaponBase reads when this ammo is equipped.
 */
using UnityEngine;

public class Ammo : Thing
{
	public Shot p_shot;
}

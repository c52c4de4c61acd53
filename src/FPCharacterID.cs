/*
 * Playable characters; CAROL and BIKECAROL swap with each other.
 */
using UnityEngine;

public enum FPCharacterID {
	LILAC,
	CAROL,
	BIKECAROL,
	MILLA,
	NEERA
}

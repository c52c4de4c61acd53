/*
 * The way an object faces; Status prints these as LEFT and RIGHT.
 */
using UnityEngine;

public enum FPDirection {
	FACING_LEFT,
	FACING_RIGHT
}

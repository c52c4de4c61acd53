/*
 * The category a class passes to FPStage.RegisterObjectType when it registers.
 */
using UnityEngine;

public enum FPObjectType {
	NEUTRAL,
	ENEMY,
	EFFECT,
	EFFECT_LOW_PRIORITY
}

using UnityEngine;

/// <summary>
/// NEUTRAL comes first, so the literal 0 that FPPushBlock and FPPusher pass means NEUTRAL.
/// </summary>
public enum FPObjectType {
	NEUTRAL,
	ENEMY,
	EFFECT,
	EFFECT_LOW_PRIORITY
}

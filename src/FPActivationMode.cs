/*
 * How a stage object stays updated; only ALWAYS_ACTIVE is defined.
 */
using UnityEngine;

public enum FPActivationMode {
	ALWAYS_ACTIVE
}

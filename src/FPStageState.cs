/*
 * The two values a stage state can take: running or paused.
 */
using UnityEngine;

public enum FPStageState {
	STATE_RUNNING,
	STATE_PAUSED
}

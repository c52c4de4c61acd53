using UnityEngine;

/// <summary>
/// The stage camera: a 640x360 view centred on its transform position.
/// </summary>
public class FPCamera : MonoBehaviour {
	public static FPCamera stageCamera;
	public FPPlayer targetPlayer;
	public float lookOffsetY;
	public float lookUpSize;
	// The lowest the bottom of the view goes.
	public float newYboundaryB;
	[HideInInspector] public float left;
	[HideInInspector] public float right;
	[HideInInspector] public float top;
	[HideInInspector] public float bottom;

	void Awake () {
		stageCamera = this;
	}

	void LateUpdate () {
		Vector3 centre = transform.position;
		if (targetPlayer != null) {
			centre.x = targetPlayer.position.x;
			centre.y = targetPlayer.position.y + lookOffsetY;
		}
		// States that look up or down set the offset every frame, so it is cleared after use.
		lookOffsetY = 0f;
		if (centre.y - 180f < newYboundaryB) {
			centre.y = newYboundaryB + 180f;
		}
		transform.position = centre;

		left = centre.x - 320f;
		right = centre.x + 320f;
		top = centre.y + 180f;
		bottom = centre.y - 180f;
	}
}

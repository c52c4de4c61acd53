using UnityEngine;

/// <summary>
/// The buttons a player holds this frame; the Press fields are true only on the first frame held.
/// </summary>
public struct FPPlayerInput {
	public bool up;
	public bool down;
	public bool left;
	public bool right;
	public bool jumpPress;
	public bool jumpHold;
	public bool attackPress;
	public bool attackHold;
	public bool specialPress;
	public bool specialHold;
	public bool guardPress;
	public bool guardHold;
}

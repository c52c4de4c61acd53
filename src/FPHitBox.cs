using UnityEngine;

/// <summary>
/// A box relative to its object's position.
/// </summary>
public struct FPHitBox {
	public float left;
	public float top;
	public float right;
	public float bottom;
	public bool enabled;
	public bool visible;
}

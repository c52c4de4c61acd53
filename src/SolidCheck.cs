using UnityEngine;

/// <summary>
/// The side of a solid box that another box touches, as FPCollision.SolidAABB returns it.
/// </summary>
public enum SolidCheck {
	None,
	Top,
	Left,
	Right,
	Bottom
}

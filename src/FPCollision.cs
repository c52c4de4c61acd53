using UnityEngine;

/// <summary>
/// Box tests between stage objects; each box is offset by its object's position.
/// </summary>
public static class FPCollision {
	public static bool CheckAABB (FPBaseObject a, FPHitBox boxA, FPBaseObject b, FPHitBox boxB) {
		return boxA.enabled && boxB.enabled
			&& a.position.x + boxA.left < b.position.x + boxB.right
			&& a.position.x + boxA.right > b.position.x + boxB.left
			&& a.position.y + boxA.bottom < b.position.y + boxB.top
			&& a.position.y + boxA.top > b.position.y + boxB.bottom;
	}

	/// <summary>
	/// When the boxes overlap or their sides meet, or other rests on top (within 1 unit above), other
	/// is pushed out along the shallowest side and that side of the solid is returned; a box beside
	/// the solid with a gap is left where it is.
	/// </summary>
	public static SolidCheck SolidAABB (FPBaseObject solid, FPHitBox boxS, FPBaseObject other, FPHitBox boxO) {
		if (!boxS.enabled || !boxO.enabled) {
			return SolidCheck.None;
		}
		float solidLeft = solid.position.x + boxS.left;
		float solidRight = solid.position.x + boxS.right;
		float solidTop = solid.position.y + boxS.top;
		float solidBottom = solid.position.y + boxS.bottom;
		float otherLeft = other.position.x + boxO.left;
		float otherRight = other.position.x + boxO.right;
		float otherTop = other.position.y + boxO.top;
		float otherBottom = other.position.y + boxO.bottom;

		if (otherRight < solidLeft || otherLeft > solidRight || otherBottom > solidTop + 1f || otherTop < solidBottom) {
			return SolidCheck.None;
		}

		// How far other must move to sit against each side.
		float toTop = solidTop - otherBottom;
		float toLeft = otherRight - solidLeft;
		float toRight = solidRight - otherLeft;
		float toBottom = otherTop - solidBottom;
		float least = Mathf.Min(Mathf.Min(toTop, toLeft), Mathf.Min(toRight, toBottom));

		if (least == toTop) {
			other.position.y += toTop;
			return SolidCheck.Top;
		} else if (least == toLeft) {
			other.position.x -= toLeft;
			return SolidCheck.Left;
		} else if (least == toRight) {
			other.position.x += toRight;
			return SolidCheck.Right;
		}
		other.position.y -= toBottom;
		return SolidCheck.Bottom;
	}
}

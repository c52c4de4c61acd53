using UnityEngine;

/// <summary>
/// An object that walks on terrain: it moves by velocity and finds walls, roof and ground with
/// short rays from its centre.
/// </summary>
public class FPBase360 : FPBaseObject {
	public bool onGround;
	public bool onGroundLastFrame;
	public float groundVel;
	public float groundAngle;
	public bool mustRotate;
	public Collider2D colliderWall;
	public Collider2D colliderRoof;
	public float halfWidth;
	public float halfHeight;

	public void Process360Movement () {
		onGroundLastFrame = onGround;
		if (mustRotate) {
			angle = groundAngle;
			mustRotate = false;
		}

		// On the ground the speed runs along the ground's angle.
		if (onGround) {
			velocity.x = groundVel * Mathf.Cos(Mathf.Deg2Rad * groundAngle);
			velocity.y = groundVel * Mathf.Sin(Mathf.Deg2Rad * groundAngle);
		}

		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;

		colliderWall = null;
		colliderRoof = null;
		RaycastHit2D hit;

		// Wall: a ray sideways in the direction of motion; it stops the object at the wall.
		if (velocity.x != 0) {
			float side = (velocity.x > 0) ? 1f : -1f;
			hit = Physics2D.Raycast(position, new Vector2(side, 0f), halfWidth + 1f);
			if (hit.collider != null) {
				colliderWall = hit.collider;
				position.x = hit.point.x - side * halfWidth;
				velocity.x = 0f;
				groundVel = 0f;
			}
		}

		// Roof: a ray up while rising.
		if (velocity.y > 0) {
			hit = Physics2D.Raycast(position, new Vector2(0f, 1f), halfHeight + 1f);
			if (hit.collider != null) {
				colliderRoof = hit.collider;
				position.y = hit.point.y - halfHeight;
				velocity.y = 0f;
			}
		}

		// Ground: a ray down of halfHeight, a few units longer while on the ground so walking
		// stays snapped to it.
		if (onGround || velocity.y <= 0) {
			hit = Physics2D.Raycast(position, new Vector2(0f, -1f), halfHeight + (onGround ? 4f : 0f));
			if (hit.collider != null) {
				if (!onGround) {
					onGround = true;
					groundVel = velocity.x;
				}
				velocity.y = 0f;
				position.y = hit.point.y + halfHeight;
				groundAngle = System.MathF.Atan2(-hit.normal.x, hit.normal.y) / Mathf.Deg2Rad;
			} else {
				onGround = false;
			}
		}
		transform.position = new Vector3(position.x, position.y, transform.position.z);
	}
}

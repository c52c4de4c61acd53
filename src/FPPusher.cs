/*
 * An invisible region that moves every player overlapping hbTouch by pushVelocity ×
 * FPStage.deltaTime on each frame. It changes the player's position directly, not their velocity.
 * When hbTouch.visible is set, an editor gizmo draws the box as a translucent grey fill with a
 * white outline.
 */
using UnityEngine;

public class FPPusher : FPBaseObject
{
	public static int classID;

	[Header("Pusher Settings")]
	public FPHitBox hbTouch;

	public Vector2 pushVelocity;

	private void Start()
	{
		base.Start();
		classID = FPStage.RegisterObjectType(base.gameObject, GetType().Name, FPObjectType.NEUTRAL);
		objectID = classID;
	}

	private void OnDrawGizmos()
	{
		Vector3 from = default(Vector3);
		from.z = 0f;
		Vector3 to = default(Vector3);
		to.z = 0f;
		if (hbTouch.visible)
		{
			Gizmos.color = new Color(0.75f, 0.75f, 0.75f, 0.5f);
			// The fill is centred on the object, sized from the box edges, and the four lines
			// below trace its top, bottom, left and right edges.
			Gizmos.DrawCube(base.transform.position, new Vector3(hbTouch.right - hbTouch.left, hbTouch.top - hbTouch.bottom, 1f));
			Gizmos.color = new Color(1f, 1f, 1f, 1f);
			from.x = base.transform.position.x + hbTouch.left;
			to.x = base.transform.position.x + hbTouch.right;
			from.y = base.transform.position.y + hbTouch.top;
			to.y = base.transform.position.y + hbTouch.top;
			Gizmos.DrawLine(from, to);
			from.x = base.transform.position.x + hbTouch.left;
			to.x = base.transform.position.x + hbTouch.right;
			from.y = base.transform.position.y + hbTouch.bottom;
			to.y = base.transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(from, to);
			from.x = base.transform.position.x + hbTouch.left;
			to.x = base.transform.position.x + hbTouch.left;
			from.y = base.transform.position.y + hbTouch.top;
			to.y = base.transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(from, to);
			from.x = base.transform.position.x + hbTouch.right;
			to.x = base.transform.position.x + hbTouch.right;
			from.y = base.transform.position.y + hbTouch.top;
			to.y = base.transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(from, to);
		}
	}

	private void Update()
	{
		FPBaseObject instance = null;
		while (FPStage.ForEach(FPPlayer.classID, ref instance))
		{
			FPPlayer player = (FPPlayer)instance;
			if (FPCollision.CheckAABB(this, hbTouch, instance, player.hbTouch))
			{
				// Because the position is moved and not the velocity, the push stops as soon as
				// the player leaves the box and adds nothing to their speed.
				player.position.x += pushVelocity.x * FPStage.deltaTime;
				player.position.y += pushVelocity.y * FPStage.deltaTime;
			}
		}
	}
}

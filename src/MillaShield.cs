/*
 * Shield held in front of a parent player. While not shooting, it aims each frame along the
 * player's special attack direction, mirrored when the player faces left, and derives a knockback
 * vector from that angle. When the player enters the shield-release or attack state, the shield
 * fires once: a super shield bursts and pushes the player against the aim, while a normal shield
 * launches a MillaCube if cube energy is positive. ObjectCreated clears parentObject, so the
 * parent must be assigned after creation; with no parent, the next Update removes the shield.
 */
using UnityEngine;

public class MillaShield : FPBaseObject {
	public static int classID = -1;
	public float xOffset;
	public float yOffset;
	public float zOffset;
	public FPHitBox hbAttack;
	public FPHitBox hbBlock;
	public float attackPower;
	public float shotVelocity;
	public bool superShield;

	public AudioClip sfxCube;
	public AudioClip sfxBurst;
	public AudioClip sfxBlock;
	
	[HideInInspector] public float relativeX;
	[HideInInspector] public bool animationFinished;
	[HideInInspector] public FPPlayer parentObject;
	Vector3 origin;
	float originAngle;
	bool isShooting;
	[HideInInspector] public float attackEnemyInvTime;
	[HideInInspector] public Vector2 attackKnockback;
	[HideInInspector] public Animator animator;

	/// <summary>
	/// Editor-only gizmo that outlines the attack and block hitboxes in dark red, relative to the
	/// transform, for each box marked visible.
	/// </summary>
	void OnDrawGizmosSelected () {
		Vector3 leftPoint;
		leftPoint.z = 0;
		Vector3 rightPoint;
		rightPoint.z = 0;
		
		// The four lines are, in order, the top edge, bottom edge, left edge and right edge.
		if (hbAttack.visible) {
			Gizmos.color = new Color (0.75f, 0f, 0f, 1f);
			leftPoint.x = transform.position.x + hbAttack.left;
			rightPoint.x = transform.position.x + hbAttack.right;
			leftPoint.y = transform.position.y + hbAttack.top;
			rightPoint.y = transform.position.y + hbAttack.top;
			Gizmos.DrawLine (leftPoint, rightPoint);
			
			leftPoint.x = transform.position.x + hbAttack.left;
			rightPoint.x = transform.position.x + hbAttack.right;
			leftPoint.y = transform.position.y + hbAttack.bottom;
			rightPoint.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine (leftPoint, rightPoint);
			
			leftPoint.x = transform.position.x + hbAttack.left;
			rightPoint.x = transform.position.x + hbAttack.left;
			leftPoint.y = transform.position.y + hbAttack.top;
			rightPoint.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine (leftPoint, rightPoint);
			
			leftPoint.x = transform.position.x + hbAttack.right;
			rightPoint.x = transform.position.x + hbAttack.right;
			leftPoint.y = transform.position.y + hbAttack.top;
			rightPoint.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine (leftPoint, rightPoint);
		}

		if (hbBlock.visible) {
			Gizmos.color = new Color (0.75f, 0f, 0f, 1f);
			leftPoint.x = transform.position.x + hbBlock.left;
			rightPoint.x = transform.position.x + hbBlock.right;
			leftPoint.y = transform.position.y + hbBlock.top;
			rightPoint.y = transform.position.y + hbBlock.top;
			Gizmos.DrawLine (leftPoint, rightPoint);
			
			leftPoint.x = transform.position.x + hbBlock.left;
			rightPoint.x = transform.position.x + hbBlock.right;
			leftPoint.y = transform.position.y + hbBlock.bottom;
			rightPoint.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine (leftPoint, rightPoint);
			
			leftPoint.x = transform.position.x + hbBlock.left;
			rightPoint.x = transform.position.x + hbBlock.left;
			leftPoint.y = transform.position.y + hbBlock.top;
			rightPoint.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine (leftPoint, rightPoint);
			
			leftPoint.x = transform.position.x + hbBlock.right;
			rightPoint.x = transform.position.x + hbBlock.right;
			leftPoint.y = transform.position.y + hbBlock.top;
			rightPoint.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine (leftPoint, rightPoint);
		}
	}
	
	void Start () {
		animator = GetComponent<Animator>();
		animationFinished = false;
		
		base.Start ();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, FPObjectType.NEUTRAL);
		objectID = classID;
	}
	
	public override void ObjectCreated () {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		parentObject = null;
		isShooting = false;
		animationFinished = false;
	}
	
	public void setPos() {
		Vector3 newPosition;
		// Only useRotation is checked, so the offset is rotated even when the player's angle is 0,
		// since originAngle also includes the aim direction.
		if (parentObject.useRotation) {
			Quaternion rotationQuaternion = Quaternion.Euler (new Vector3 (0, 0, originAngle));
			Vector2 rotationOffset;
			rotationOffset.x = xOffset;
			rotationOffset.y = yOffset;
			rotationOffset = rotationQuaternion * rotationOffset;
			newPosition.x = Mathf.Floor (origin.x + rotationOffset.x);
			newPosition.y = Mathf.Floor (origin.y + rotationOffset.y);
		} else {
			newPosition.x = Mathf.Floor (origin.x + xOffset);
			newPosition.y = Mathf.Floor (origin.y + yOffset);
		}
		newPosition.z = origin.z + zOffset;
		position = newPosition;
	}

	/// <summary>
	/// Ignores a null clip and, via Unity's overloaded equality, a component that has already been
	/// destroyed.
	/// </summary>
	public void Action_PlaySound(AudioClip sfxClip) {
		if (sfxClip == null)
			return;
		if (this == null)
			return;
		FPAudio.PlaySfx (sfxClip);
	}
	
	void Update () {

		if(parentObject != null){
			if (!isShooting) {
				// Facing left mirrors the aim to 180 minus the direction, and the scale.y of -1
				// flips the sprite to match; a direction of 30 facing left with player angle 0
				// aims at 150 degrees.
				if(parentObject.direction == FPDirection.FACING_RIGHT){
					originAngle = parentObject.angle + parentObject.specialAttackDirection;
					angle = parentObject.angle + parentObject.specialAttackDirection;
					scale.y = 1.0f;
				} else {
					originAngle = parentObject.angle + (180 - parentObject.specialAttackDirection);
					angle = parentObject.angle + (180 - parentObject.specialAttackDirection);
					scale.y = -1.0f;
				}

				// The knockback magnitude is attackPower + 3 along the aim: attackPower 2 at 0
				// degrees gives (5, 0).
				attackKnockback.x = Mathf.Cos (Mathf.Deg2Rad * angle) * (attackPower + 3.0f);
				attackKnockback.y = Mathf.Sin (Mathf.Deg2Rad * angle) * (attackPower + 3.0f);

				if(parentObject.state == parentObject.State_Milla_ShieldRelease || parentObject.state == parentObject.State_Milla_Attack){
					// isShooting latches, so aiming and this firing block run only once per
					// shield.
					isShooting = true;
					if(superShield){
						animator.Play("SuperShieldBurst");
						FPAudio.PlaySfx(sfxBurst);
						// Recoil goes into groundVel on the ground and into velocity.x in the air,
						// while the vertical part always goes into velocity.y.
						if(parentObject.onGround == true){
							parentObject.groundVel -= attackKnockback.x;
						} else {
							parentObject.velocity.x -= attackKnockback.x;
						}
						parentObject.velocity.y -= attackKnockback.y;
						
					}else if(parentObject.millaCubeEnergy > 0.0f){
						animator.Play("Shoot");
						parentObject.millaCubeEnergy -= 100.0f;
						MillaCube currentMillaCube = (MillaCube)FPStage.CreateStageObject(MillaCube.classID, position.x, position.y);
						currentMillaCube.parentObject = parentObject;
						currentMillaCube.velocity.x = Mathf.Cos (Mathf.Deg2Rad * angle) * shotVelocity;
						currentMillaCube.velocity.y = Mathf.Sin (Mathf.Deg2Rad * angle) * shotVelocity;
						// The integer Random.Range excludes its maximum, so the cube starts at 0,
						// 90 or 180 degrees.
						currentMillaCube.angle = UnityEngine.Random.Range(0, 3) * 90.0f;
						FPAudio.PlaySfx(sfxCube);
					} else {
						// With no energy the shoot animation still plays, but no cube is created.
						animator.Play("Shoot");
					}

				} else {
					// Outside the firing states, a super shield whose animator is in
					// SuperShieldBurst survives unless the player is hurt or KO; any other shield
					// is removed as soon as the player leaves the shield state.
					if(superShield && animator.GetCurrentAnimatorStateInfo(0).IsName("SuperShieldBurst")){
						if(parentObject.state == parentObject.State_Hurt || parentObject.state == parentObject.State_KO){
							FPStage.DestroyStageObject(this);
						}
					} else if(parentObject.state != parentObject.State_Milla_Shield){
						FPStage.DestroyStageObject(this);
					}
				}
			}




			// The origin is refreshed every frame, including after firing, so the shield keeps
			// tracking a point 8 units above the player.
			origin = new Vector2 (parentObject.position.x, parentObject.position.y + 8.0f);
			setPos ();
		} else {
			FPStage.DestroyStageObject(this);
		}

		if (animationFinished == true) {
			// animationFinished alone does not remove the shield; the current clip must also be at
			// least 95% through.
			if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.95f)
			{
				FPStage.DestroyStageObject(this);
				
			}
		}
	}
}

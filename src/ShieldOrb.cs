/*
 * Orb tied to a parent player. For its first 30 time units it drifts toward a point 60 units above
 * spawnLocation, or toward the player if spawnLocation is absent. After that it hovers, bobbing,
 * beside the player on the side the player faces. It bursts into a WhiteBurst and removes itself
 * once the player's shieldHealth is used up or when another orb shares the same parent, and
 * without a parent it simply removes itself.
 */
using UnityEngine;

public class ShieldOrb : FPBaseObject {
    public static int classID = -1;
    [HideInInspector] public int shotsLeft;
    [HideInInspector] public FPBaseObject spawnLocation;
    [HideInInspector] public FPPlayer parentObject;
    [HideInInspector] public Animator animator;
    float targetX;
    float targetY;
    float floatStep;
    Vector3 projectileOrigin;
    bool shotFired;
    float returnTimer;
    float energy;
    void Start () {
        animator = GetComponent<Animator>();
        base.Start ();
        classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, FPObjectType.ENEMY);
        objectID = classID;
    }

    public override void ObjectCreated () {
        activationMode = FPActivationMode.ALWAYS_ACTIVE;
        returnTimer = 30f;
    }

    void Update () {
        if (parentObject != null) {
            // These locals shadow the fields of the same names: the locals hold only the
            // return-phase target, while the fields hold the target actually used for movement.
            float targetX;
            float targetY;
            if (spawnLocation != null) {
                targetX = spawnLocation.position.x;
                targetY = spawnLocation.position.y + 60f;
            } else {
                targetX = parentObject.position.x;
                targetY = parentObject.position.y;
            }
            // The sprite turns toward the player, flipping whenever the orb is to the player's
            // right.
            if (position.x > parentObject.position.x) {
                scale.x = -1f;
            } else {
                scale.x = 1f;
            }
            if (returnTimer > 0f) {
                returnTimer -= FPStage.deltaTime;
                this.targetX = targetX;
                this.targetY = targetY;
            } else if (parentObject.direction == FPDirection.FACING_RIGHT) {
                // While the player's animation is "Rolling", the orb centres horizontally on the
                // player instead of sitting 40 units ahead.
                if (parentObject.currentAnimation == "Rolling") {
                    this.targetX = parentObject.position.x;
                } else {
                    this.targetX = parentObject.position.x + 40f;
                }
                // The hover height is 16 units when facing right and 24 when facing left, each
                // with a bob of ±4.
                this.targetY = parentObject.position.y + 16f + Mathf.Sin (Mathf.Deg2Rad * floatStep) * 4f;
            } else {
                if (parentObject.currentAnimation == "Rolling") {
                    this.targetX = parentObject.position.x;
                } else {
                    this.targetX = parentObject.position.x - 40f;
                }
                this.targetY = parentObject.position.y + 24f + Mathf.Sin (Mathf.Deg2Rad * floatStep) * 4f;
            }

            // floatStep advances 2 degrees per time unit, so one bob cycle takes 180 units.
            floatStep = (floatStep + FPStage.deltaTime * 2f) % 360f;
            // Each frame moves the orb one fifth of the way to the target: from x 0 toward 100 it
            // goes to 20, then 36.
            position.x = (position.x * 4f + this.targetX) * 0.2f;
            position.y = (position.y * 4f + this.targetY) * 0.2f;
            // The shield-health check starts only after the return phase ends.
            if(returnTimer <= 0f && parentObject.shieldHealth <= 0f){
                WhiteBurst newWhiteBurst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
                newWhiteBurst.scale.x = 1f;
                newWhiteBurst.scale.y = 1f;
                FPStage.DestroyStageObject(this);
                return;
            }

            if(returnTimer <= 0f){

                FPBaseObject currentBaseObject = null;
                // Walks every ShieldOrb and removes this one on the first other orb with the same
                // parent, leaving one orb per player.
                while(FPStage.ForEach(classID, ref currentBaseObject)) {
                    ShieldOrb otherShieldOrb = (ShieldOrb)currentBaseObject;
                    if (otherShieldOrb != this && otherShieldOrb.parentObject == parentObject) {

                        WhiteBurst newWhiteBurst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
                        newWhiteBurst.scale.x = 1f;
                        newWhiteBurst.scale.y = 1f;

                        FPStage.DestroyStageObject (this);
                        break;
                    } 
                }
            }

        } else {
            FPStage.DestroyStageObject(this);
        }
    }
}

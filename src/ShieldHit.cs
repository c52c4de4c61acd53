/*
 * Flash effect that plays the "ShieldHit" clip over a parent object, copying the parent's scale
 * once at creation and its x and y every frame. It removes itself once animationFinished is set.
 */
using UnityEngine;

public class ShieldHit : FPBaseObject {
    public static int classID = -1;
    [HideInInspector] public bool animationFinished;
    [HideInInspector] public FPBaseObject parentObject;
    Animator animator;

    void Start () {
        animator = GetComponent<Animator>();
        animationFinished = false;
        base.Start ();
        classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, FPObjectType.NEUTRAL);
        objectID = classID;
    }

    public override void ObjectCreated () {
        animationFinished = false;
        activationMode = FPActivationMode.ALWAYS_ACTIVE;
        animator.Play ("ShieldHit", -1, 0.0f);
        // parentObject must be assigned before ObjectCreated for the scale copy to happen;
        // position following works whenever a parent is present.
        if(parentObject != null) {
            scale = parentObject.scale;
        }
    }

    void Update () {
        if(parentObject != null) {
            position.x = parentObject.position.x;
            position.y = parentObject.position.y;
        }
        if (animationFinished == true) {
            FPStage.DestroyStageObject(this);
        }
    }
}

/*
 * Star that orbits a parent player at a 40-unit radius, shedding sparkles, and removes itself when
 * the player's invincibilityTime runs out. When descend is set, the radius shrinks instead. Once
 * the radius passes zero, the star drops below the player along a curve until distance reaches
 * -200, then removes itself. Without a parent it removes itself at once.
 */
using UnityEngine;

public class InvincibilityStar : FPBaseObject {
	public static int classID = -1;
	[HideInInspector] public FPPlayer parentObject;
	[HideInInspector] public float rotation;
	[HideInInspector] public bool descend;
	[HideInInspector] public float distance = 40.0f;

	void Start () {
		base.Start ();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, FPObjectType.NEUTRAL);
		objectID = classID;

	}

	public override void ObjectCreated () {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		distance = 40.0f;
		descend = false;
	}

	void Update () {
		if (parentObject != null) {
			// The star turns 10 degrees per time unit, so one orbit takes 36 units, and the wrap
			// keeps rotation in [0, 360).
			rotation += FPStage.deltaTime * 10.0f;

			if(rotation >= 360.0f){
				rotation -= 360.0f;
			}

			position.x = parentObject.position.x - Mathf.Cos(Mathf.Deg2Rad * rotation) * distance;
			// The orbit centre sits 4 units below the player.
			position.y = parentObject.position.y - 4.0f + Mathf.Sin(Mathf.Deg2Rad * rotation) * distance;
			
			if(descend == true){
				// Shrinking at 5 per unit from 40, distance hits zero after 8 units and -200 after
				// 48.
				distance -= 5.0f * FPStage.deltaTime;
				if(distance <= 0){
					position.x = parentObject.position.x - Mathf.Cos(Mathf.Deg2Rad * rotation) * 24.0f;
					// distance is negative here, so its square grows: at -100 the star is 150
					// units below the player, and at -200 it is 600 units below.
					position.y = parentObject.position.y -  distance * distance * 0.015f;
					if(distance < -200){
						FPStage.DestroyStageObject(this);
					}
				}
				// rotation/10 repeated over 5 is below 1 only for the first 10 degrees of every
				// 50, so sparkles come in bursts.
				if(Mathf.Repeat((rotation / 10.0f), 5.0f) < 1){
					FPStage.CreateStageObject (Sparkle.classID, position.x + UnityEngine.Random.Range (-5.0f, 5.0f), position.y + UnityEngine.Random.Range (-5.0f, 5.0f));
				}
			}
			else {
				if(Mathf.Repeat((rotation / 10.0f), 5.0f) < 1){
					FPStage.CreateStageObject (Sparkle.classID, parentObject.position.x + UnityEngine.Random.Range (-30.0f, 30.0f), parentObject.position.y - 4.0f + UnityEngine.Random.Range (-30.0f, 30.0f));
				}

				if (parentObject.invincibilityTime <= 0.0f) {
					// The jingle is stopped only when currentJingle is 0, which leaves any other
					// jingle playing.
					if (FPAudio.currentJingle == 0) {
						FPAudio.StopJingle ();
					}
					FPStage.DestroyStageObject (this);
				}
			}

		} else {
			FPStage.DestroyStageObject(this);
		}
	}
}

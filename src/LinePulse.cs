/*
 * Expanding ellipse drawn with a LineRenderer in local space. Its radii grow from zero by 6 units
 * per time unit, and once the x radius passes 120 it spawns a crystal and a white burst at every
 * second vertex, then removes itself. segments must be set before Start, because the vertex count
 * and array are sized from it.
 */
using UnityEngine;

public class LinePulse : FPBaseObject {
	public static int classID = -1;
	public int segments;
    public float xRadius;
    public float yRadius;
	Vector3[] lineRendererVertices;
	LineRenderer line;
	
	void Start () {
		line = gameObject.GetComponent<LineRenderer>();
		// segments + 1 points make the last vertex land back on the first, closing the loop.
		line.SetVertexCount(segments + 1);
		line.useWorldSpace = false;
		lineRendererVertices = new Vector3[segments+1];

		base.Start ();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, FPObjectType.ENEMY);
		objectID = classID;
	}

	public override void ObjectCreated () {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		xRadius = 0.0f;
		yRadius = 0.0f;
		Action_DrawCircle();
	}

	void Update () {
		// Removal happens when the object is left of x = 0, yet the rest of this Update still
		// runs.
		if (position.x < 0) {
			FPStage.DestroyStageObject (this);
		}

		Action_DrawCircle();

		// Starting from zero, the radius passes 120 after about 20 time units.
		xRadius += FPStage.deltaTime * 6.0f;
		yRadius += FPStage.deltaTime * 6.0f;

		if (xRadius > 120.0f) {
			Action_SpawnCrystals();
		}
	}

	void Action_DrawCircle() {
		float x, y;
		float z = -1f;
		// Using sine for x and cosine for y puts angle 0 at the top; the start is 20 degrees, and
		// each step adds 360/segments.
		float angle = 20f;

		for (int i = 0; i < (segments + 1); i++)
		{
			x = Mathf.Sin (Mathf.Deg2Rad * angle) * xRadius;
			y = Mathf.Cos (Mathf.Deg2Rad * angle) * yRadius;
			
			line.SetPosition(i,new Vector3(x,y,z) );
			
			lineRendererVertices[i] = new Vector3(x,y,z);
			
			angle += (360.0f / segments);
		}
	}

	void Action_SpawnCrystals() {
		// Integer division gives segments/2 spawns at even vertices: with 8 segments, these are
		// vertices 0, 2, 4 and 6.
		for (int i = 0; i < segments / 2; i++) {
			ItemCrystal currentCrystal = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x + lineRendererVertices[i*2].x, position.y + lineRendererVertices[i*2].y);
			// Each crystal is put straight into its released-in-air state.
			currentCrystal.state = currentCrystal.State_ReleasedInAir;
			FPStage.CreateStageObject(WhiteBurst.classID, position.x + lineRendererVertices[i*2].x, position.y + lineRendererVertices[i*2].y);
		}
		FPStage.DestroyStageObject (this);
	}
}

/*
 * Scenery component that, while inside activationRange around the stage camera, spawns a sparkle
 * within 32 units of itself every 15 time units. The spawned sparkles alternate between the
 * default and the small sparkle animation. The timer only advances while in range and while the
 * stage is not paused.
 */
using UnityEngine;

public class IceBlock : MonoBehaviour 
{	private float sparkleTimer = 0.0f;
	private bool smallSparkle = false;

	[Header("Object Activation Settings")]
	public Vector2 activationRange = new Vector2 (160.0f, 320.0f);

	private void Start()
	{

	}

	private void Update()
	{
		float cameraLeft = FPCamera.stageCamera.left;
		float cameraRight = FPCamera.stageCamera.right;
		float cameraTop = FPCamera.stageCamera.top;
		float cameraBottom = FPCamera.stageCamera.bottom;

		// The nested checks form a box extending 160 units past the left and right camera edges
		// and 320 past the top and bottom with the default range.
		if (transform.position.x >= cameraLeft - activationRange.x) {
			if (transform.position.x <= cameraRight + activationRange.x) {
				if (transform.position.y <= cameraTop + activationRange.y) {
					if (transform.position.y >= cameraBottom - activationRange.y) {
						if (FPStage.state != FPStageState.STATE_PAUSED) {
							sparkleTimer += FPStage.deltaTime;
						}
						// The timer resets to zero rather than subtracting 15, so any overshoot is
						// dropped.
						if(sparkleTimer > 15.0f){
							sparkleTimer = 0.0f;

							Sparkle currentSparkle = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, transform.position.x + UnityEngine.Random.Range(-32.0f, 32.0f), transform.position.y + UnityEngine.Random.Range(-32.0f, 32.0f));
							currentSparkle.spriteRenderer.sprite = null;

							// smallSparkle flips on each spawn, so every second sparkle plays
							// "SparkleSmall".
							if(smallSparkle == true){
								currentSparkle.animator.Play("SparkleSmall");
								smallSparkle = false;
							} else {
								smallSparkle = true;
							}
						}
					}
				}
			}
		}
	}
}

/*
 * Loads shared materials, animator controllers and child sprites from Resources into static arrays
 * during Awake, indexed by the constants below. Any script can read them once this Awake has run.
 * An entry stays null if its asset is missing, or, for the animators, if the `as` cast fails.
 */
using UnityEngine;

public class FPResources : MonoBehaviour
{
	public const int MATERIAL_DEFAULT = 0;

	public const int MATERIAL_FLASH = 1;

	public const int MATERIAL_PLAYERHIT = 2;

	public const int MATERIAL_PLAYERHIT2 = 3;

	public const int ANIMATOR_CAROL = 0;

	public const int ANIMATOR_BIKECAROL = 1;

	public const int ANIMATOR_BIGWAVE = 2;

	public const int CHILDSPRITE_ICEBLOCK = 0;

	public const int CHILDSPRITE_ICEBLOCKBACK = 1;

	/// <summary>
	/// The array sizes match the number of constants in each group: 4 materials, 3 animators and 2
	/// child sprites. A new constant needs its array grown.
	/// </summary>
	public static Material[] material = new Material[4];

	public static RuntimeAnimatorController[] animator = new RuntimeAnimatorController[3];

	public static FPChildSprite[] childSprite = new FPChildSprite[2];

	private void Awake()
	{
		material[MATERIAL_DEFAULT] = Resources.Load<Material>("MatDefault");
		material[MATERIAL_FLASH] = Resources.Load<Material>("MatFlash");
		material[MATERIAL_PLAYERHIT] = Resources.Load<Material>("MatPlayerHit");
		material[MATERIAL_PLAYERHIT2] = Resources.Load<Material>("MatPlayerHit2");
		animator[ANIMATOR_CAROL] = Resources.Load("Carol Animator") as RuntimeAnimatorController;
		animator[ANIMATOR_BIKECAROL] = Resources.Load("Carol Bike Animator") as RuntimeAnimatorController;
		animator[ANIMATOR_BIGWAVE] = Resources.Load("BigWave") as RuntimeAnimatorController;
		childSprite[CHILDSPRITE_ICEBLOCK] = Resources.Load<FPChildSprite>("IceBlock");
		childSprite[CHILDSPRITE_ICEBLOCKBACK] = Resources.Load<FPChildSprite>("IceBlockBack");
	}
}

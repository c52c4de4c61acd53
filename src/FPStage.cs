using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The stage: its clock and the pools of stage objects. It is created first in a scene, so its
/// Update runs before every other object's.
/// </summary>
public class FPStage : MonoBehaviour {
	// One unit of deltaTime is one frame at 60 fps and normal game speed.
	public static float deltaTime = 1f;
	public static float gameSpeed = 1f;
	public static bool timeEnabled = true;
	public static float stageTime;
	public static FPStageState state = FPStageState.STATE_RUNNING;

	// Class ids outlive a scene, so a class's static classID keeps naming that class. The first
	// object in each id's list is the template.
	static Dictionary<string, int> classIDs = new Dictionary<string, int>();
	static List<List<FPBaseObject>> objectList = new List<List<FPBaseObject>>();

	void Awake () {
		gameSpeed = 1f;
		deltaTime = Time.deltaTime * 60f * gameSpeed;
		timeEnabled = true;
		stageTime = 0f;
		state = FPStageState.STATE_RUNNING;
		foreach (List<FPBaseObject> list in objectList) {
			list.Clear();
		}
	}

	void Update () {
		deltaTime = Time.deltaTime * 60f * gameSpeed;
		if (timeEnabled) {
			stageTime += deltaTime;
		}
	}

	public static void SetGameSpeed (float speed) {
		gameSpeed = speed;
	}

	public static int RegisterObjectType (GameObject obj, string name, FPObjectType type) {
		int id;
		if (!classIDs.TryGetValue(name, out id)) {
			id = objectList.Count;
			classIDs[name] = id;
			objectList.Add(new List<FPBaseObject>());
		}
		FPBaseObject baseObject = obj.GetComponent<FPBaseObject>();
		if (!objectList[id].Contains(baseObject)) {
			objectList[id].Add(baseObject);
		}
		return id;
	}

	/// <summary>
	/// Reuses an inactive object of that class (never the template), else copies the template.
	/// </summary>
	public static FPBaseObject CreateStageObject (int classID, float x, float y) {
		List<FPBaseObject> list = objectList[classID];
		FPBaseObject newObject = null;
		for (int i = 1; i < list.Count; i++) {
			if (!list[i].gameObject.activeSelf) {
				newObject = list[i];
				break;
			}
		}
		if (newObject == null) {
			GameObject copy = Object.Instantiate(list[0].gameObject);
			newObject = copy.GetComponent<FPBaseObject>();
			list.Add(newObject);
		}
		newObject.gameObject.SetActive(true);
		newObject.position = new Vector2(x, y);
		newObject.transform.position = new Vector3(x, y, newObject.transform.position.z);
		newObject.ObjectCreated();
		return newObject;
	}

	/// <summary>
	/// The object is only deactivated; it stays in its pool for reuse.
	/// </summary>
	public static void DestroyStageObject (FPBaseObject stageObject) {
		stageObject.gameObject.SetActive(false);
	}

	/// <summary>
	/// Steps instance to the next active object of that class (null starts); false at the end.
	/// </summary>
	public static bool ForEach (int classID, ref FPBaseObject instance) {
		if (classID < 0 || classID >= objectList.Count) {
			return false;
		}
		List<FPBaseObject> list = objectList[classID];
		int i = (instance == null) ? 0 : list.IndexOf(instance) + 1;
		for (; i < list.Count; i++) {
			if (list[i].gameObject.activeSelf) {
				instance = list[i];
				return true;
			}
		}
		instance = null;
		return false;
	}
}

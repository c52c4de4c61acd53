using UnityEngine;

/// <summary>
/// A state method: run once per frame by the object that holds it.
/// </summary>
public delegate void FPObjectState();

/*
 * Base class that forces every movement behaviour to supply its own per-frame Update; adding it
 * makes Unity also add a NonPlayerObject component.
 */
using UnityEngine;

[RequireComponent(typeof(NonPlayerObject))]
public abstract class Movement : MonoBehaviour {
    public abstract void Update();
}

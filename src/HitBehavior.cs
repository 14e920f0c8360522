/*
 * Base component for objects that react to a click; each subclass supplies Click.
 */
using UnityEngine;

public abstract class HitBehavior : MonoBehaviour {
    public abstract void Click();
}

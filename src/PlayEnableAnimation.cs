/*
 * Plays the named animation state forward on this object's Animation each time the object is
 * enabled.
 */
using UnityEngine;

public class PlayEnableAnimation : MonoBehaviour {
    public string state;

    private void OnEnable () {
        ActiveAnimation.Play(GetComponent<Animation>(), state, AnimationOrTween.Direction.Forward);
    }
}

/*
 * Relays an animation event from this object to its customer's AnimationDone.
 */
using GGJ19.Home.Customer;
using UnityEngine;

public class AnimEventForward : MonoBehaviour {
    public CustomerBehaviour Parent;

    public void AnimationDone() {
        Parent.AnimationDone();
    }
}

/*
 * Polls the keyboard each frame and raises one event per key release: Space, either Control key,
 * the right arrow or the left arrow. The else-if chain raises at most one event per frame, and
 * Space wins when several keys are released together.
 */
using System;
using UnityEngine;


namespace GGJ19.Home.Management {
    public class InputHandler : MonoBehaviour {
        public event Action EventLeft;
        public event Action EventRight;
        public event Action EventCtrl;
        public event Action EventSpace;

        private void Update() {
            if (Input.GetKeyUp(KeyCode.Space)) {
                if (EventSpace != null) {
                    EventSpace();
                }
            } else if (Input.GetKeyUp(KeyCode.LeftControl) || Input.GetKeyUp(KeyCode.RightControl)) {
                if (EventCtrl != null) {
                    EventCtrl();
                }
            } else if (Input.GetKeyUp(KeyCode.RightArrow)) {
                if (EventRight != null) {
                    EventRight();
                }
            } else if(Input.GetKeyUp(KeyCode.LeftArrow)) {
                if (EventLeft != null) {
                    EventLeft();
                }
            }
        }
    }
}

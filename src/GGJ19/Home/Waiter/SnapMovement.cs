/*
 * Moves its object instantly between the listed positions and tracks the current index, which
 * starts at 0. Start places the object on the first position. Next and Previous return false at
 * the ends unless Loop wraps around.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GGJ19.Home.Waiter {
    public class SnapMovement : MonoBehaviour {
        public List<Vector3> Positions;
        public bool Loop;
        private int index;

        public void Start() {
            if (Positions.Count > 0) {
                transform.position = Positions[0];
            }
        }

        public int GetIndex() {
            return index;
        }

        public bool Next() {
            if (!Loop && index >= Positions.Count - 1) {
                return false;
            }
            index++;
            // With 4 positions and Loop set, index 3 steps to 4, which wraps to 0.
            if (index > Positions.Count - 1) {
                index -= Positions.Count;
            }
            transform.position = Positions[index];
            return true;
        }

        public bool Previous() {
            if (!Loop && index <= 0) {
                return false;
            }
            index--;
            if (index < 0) {
                index += Positions.Count;
            }
            transform.position = Positions[index];
            return true;
        }
    }
}

/*
 * A customer's patience drains each frame until they are served: slower while queued, at full rate
 * at the bar. When it reaches zero the customer turns Angry and raises EventGotServed with its
 * seat number. GetServed compares the offered dish with Nationality, then sets Happy or Angry,
 * switches the animator state and spawns a heart or anger effect. MoveTo starts a coroutine that
 * walks and turns through a list of waypoints and then raises EventMovementDone. TavernManager
 * subscribes to both events and sets Status and SeatNumber. Most actions do nothing while
 * GameManager.IsRunning is false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GGJ19.Home.Management;
using UnityEngine;

public enum Nationality { Germany, Greece, Pakistan, Sweden }
public enum CustomerState { Queue, Bar, Angry, Happy }

namespace GGJ19.Home.Customer {
    public class CustomerBehaviour : MonoBehaviour {
        public Nationality Nationality;
        public CustomerState Status;
        public bool Served { get; protected set; }
        public updown UpDown;
        public float Patience = 10f;
        /// <summary>
        /// Seconds of patience left; Reset refills it from Patience.
        /// </summary>
        private float currentPatience;
        public event Action<int> EventGotServed;
        public event Action EventMovementDone;

        public float Speed = 1f;
        public float RotationSpeed = 360f;

        /// <summary>
        /// -1 means not seated; this is the value EventGotServed reports, so listeners use it to
        /// tell a queued customer from a seated one.
        /// </summary>
        public int SeatNumber = -1;

        public GameObject Heartzz;
        public GameObject Angerzz;
        public GameObject AngrySpawner;
        public Animator animator;

        private void Start() {
            Heartzz.transform.eulerAngles = new Vector3(-90f, 0, 0);
            Reset();
        }

        /// <summary>
        /// With Patience 10, a queued customer lasts 20 seconds of running game time (10 / 0.5),
        /// and a seated one lasts 10.
        /// </summary>
        const float patienceModifierQueue = 0.5f;
        const float patienceModifierBar = 1.0f;

        private void Update() {
            if (!GameManager.IsRunning) {
                return;
            }

            // Served stops the countdown, so running out of patience raises the event only once.
            if (Served) {
                return;
            }

            var patienceModifier = 1.0f;

            switch (Status) {
                case CustomerState.Queue:
                    patienceModifier = patienceModifierQueue;
                    break;
                case CustomerState.Bar:
                    patienceModifier = patienceModifierBar;
                    break;
                // Angry and Happy customers lose no patience.
                default:
                    patienceModifier = 0f;
                    break;
            }

            currentPatience -= Time.deltaTime * patienceModifier;

            if (currentPatience <= 0) {
                Status = CustomerState.Angry;
                // Served is set before the event is raised, so the next frame returns early
                // instead of raising it again.
                Served = true;
                if (this.EventGotServed != null) {
                    this.EventGotServed(this.SeatNumber);
                }
            }
            else if(currentPatience < 5 - 0.5f) {
                if (UpDown != null) {
                    UpDown.Impatient = true;
                }
            }
        }

        /// <summary>
        /// Start calls this to put the customer back into the queued, unseated state with full
        /// patience.
        /// </summary>
        public void Reset() {
            Served = false;
            Status = CustomerState.Queue;
            currentPatience = Patience;
            SeatNumber = -1;
        }

        /// <summary>
        /// GetServed raises no event itself; a served customer's seat is reported here, which makes
        /// TavernManager send them out and refill the seat.
        /// </summary>
        public void AnimationDone() {
            Debug.Log("I'm in");
            animator.SetInteger("AnimInt", 1);
            if (this.EventGotServed != null) {
                this.EventGotServed(this.SeatNumber);
            }
        }

        /// <summary>
        /// Returns true only if the dish matches Nationality; animator state 2 means happy and 3
        /// means angry, and Served is set in both cases.
        /// </summary>
        public bool GetServed(Nationality Dish) {
            if (!GameManager.IsRunning) {
                return false;
            }

            if (Dish == this.Nationality) {
                animator.SetInteger("AnimInt", 2);
                Status = CustomerState.Happy;
                Explode();
            } else {
                animator.SetInteger("AnimInt", 3);
                Status = CustomerState.Angry;
                getAngry();
            }

            Served = true;
            

            return (Dish == this.Nationality);
        }

        public void MoveTo(List<Vector3> positions) {
            if (!GameManager.IsRunning) {
                return;
            }

            StartCoroutine(MoveToRoutine(positions));
        }

        /// <summary>
        /// The customer moves straight toward each waypoint in turn at Speed units per second, in
        /// animator state 1, and switches to state 0 after the last one.
        /// </summary>
        IEnumerator MoveToRoutine(List<Vector3> wayPoints) {

            animator.SetInteger("AnimInt", 1);
            for (int i = 0; i < wayPoints.Count; i++) {
                while (transform.position != wayPoints[i]) {
                    Vector3 position = this.transform.position;
                    Vector3 direction = wayPoints[i] - position;
                    direction.Normalize();
                    position += direction * Time.deltaTime * this.Speed;
                    // If the step passes the target, the direction to it flips and the customer
                    // snaps onto it; for example, 0.3 away with a 0.5 step lands exactly on the
                    // waypoint.
                    if (direction != (wayPoints[i] - position).normalized) {
                        transform.position = wayPoints[i];
                    }
                    else {
                        transform.position = position;
                    }
                    if (transform.forward != direction) {
                        float angle = Vector3.SignedAngle(transform.forward, direction, Vector3.up);
                        // angle / |angle| is the sign of the turn, so the step is RotationSpeed *
                        // deltaTime in the turn's direction, capped by |angle|.
                        transform.Rotate(Vector3.up, Mathf.Min(Time.deltaTime * RotationSpeed, Mathf.Abs(angle)) * (angle / Mathf.Abs(angle)));
                    }
                    // Resumes once per frame, so each iteration moves by one frame's worth of
                    // deltaTime.
                    yield return new WaitForEndOfFrame();
                }
            }

            animator.SetInteger("AnimInt", 0);

            if (this.EventMovementDone != null) {
                this.EventMovementDone();
            }
        }

        /// <summary>
        /// Turns about the up axis by at most RotationSpeed * deltaTime per frame until forward
        /// matches direction; callers must run it with StartCoroutine.
        /// </summary>
        public IEnumerator LookInDirection(Vector3 direction) {
            if (!GameManager.IsRunning) {
                yield break;
            }

            while (transform.forward != direction) {
                if (transform.forward != direction) {
                    float angle = Vector3.SignedAngle(transform.forward, direction, Vector3.up);
                    transform.Rotate(Vector3.up, Mathf.Min(Time.deltaTime * RotationSpeed, Mathf.Abs(angle)) * (angle / Mathf.Abs(angle)));
                }
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Coroutines are stopped first so no move routine keeps running on the destroyed object;
        /// TavernManager hooks this to EventMovementDone after the exit walk.
        /// </summary>
        public void DestroyCustomer() {
            StopAllCoroutines();
            Destroy(this.gameObject);
        }
        void Explode() {
            if (!GameManager.IsRunning) {
                return;
            }

            // The heart effect spawns at the customer with the prefab's rotation, which Start set
            // to -90 degrees on x.
            GameObject heartz = Instantiate(Heartzz, transform.position, Heartzz.transform.rotation);
            heartz.GetComponent<ParticleSystem>().Play();
        }
        void getAngry() {
            if (!GameManager.IsRunning) {
                return;
            }

            // The anger effect is parented to AngrySpawner so it follows the customer, and it is
            // turned to face the main camera.
            GameObject angerz = Instantiate(Angerzz, AngrySpawner.transform.position, Quaternion.identity, AngrySpawner.transform);
            angerz.transform.LookAt(Camera.main.transform);
        }
    }
}

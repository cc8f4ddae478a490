/*
 * The player-controlled waiter steps between bar positions with SnapMovement and cycles the dish
 * on the tray. It serves the customer at its current position, which doubles as an index into
 * SeatedCustomer, filled per seat by TavernManager. A serve calls GetServed, then raises
 * EventServePlate so a plate appears, plays a sound and updates the score counters.
 */
using System;
using System.Collections.Generic;
using GGJ19.Home.Customer;
using UnityEngine;

namespace GGJ19.Home.Waiter {
    [RequireComponent(typeof(SnapMovement))]
    public class WaiterBehaviour : MonoBehaviour {
        /// <summary>
        /// Arguments are the waiter position (seat index) and the dish as its Nationality integer.
        /// </summary>
        public event Action<int, int> EventServePlate;

        public List<CustomerBehaviour> SeatedCustomer;

        SnapMovement movement;
        public GameObject ServingTray;
        public List<GameObject> Food;
        GameObject currentFood;
        public AudioSource soundzz;
        public AudioClip paki;
        public AudioClip germ;
        public AudioClip greeki;
        public AudioClip sweedy;
        public AudioClip failzz;

        /// <summary>
        /// This index is used directly as a seat index, so waiter positions must be in the same
        /// order as the seats.
        /// </summary>
        public int Position {
            get {
                return movement.GetIndex();
            }
        }

        private void Start() {
            if (!(movement = GetComponent<SnapMovement>())) {
                movement = gameObject.AddComponent<SnapMovement>();
            }

            // Advances the dish once, so the starting Sweden wraps around to the first Nationality
            // and that dish appears on the tray.
            ChangeDish();
        }

        Nationality currentDish = Nationality.Sweden;

        private void Update() {

        }

        public void GoToPrevious() {
            if (!GGJ19.Home.Management.GameManager.IsRunning) {
                return;
            }

            movement.Previous();
        }

        public void GoToNext() {
            if (!GGJ19.Home.Management.GameManager.IsRunning) {
                return;
            }

            movement.Next();
        }

        public void ChangeDish() {
            // With 4 nationalities, Sweden (3) + 1 = 4, and 4 % 4 = 0 gives Germany; Food must be
            // in the same order as the enum. This method is not gated by IsRunning.
            currentDish = (Nationality)((int)(currentDish + 1) % Enum.GetValues(typeof(Nationality)).Length);
            Destroy(currentFood);
            currentFood = Instantiate(Food[(int)currentDish], ServingTray.transform.position, ServingTray.transform.rotation);
            currentFood.transform.parent = ServingTray.transform;
        }

        public void Serve() {
            if (!GGJ19.Home.Management.GameManager.IsRunning) {
                return;
            }

            // Skips an empty seat, a customer who is already served, and one still walking in,
            // because Status becomes Bar only on arrival.
            if (SeatedCustomer[Position] == null || SeatedCustomer[Position].Served || SeatedCustomer[Position].Status != CustomerState.Bar) {
                return;
            }
            bool success = SeatedCustomer[Position].GetServed(currentDish);
            // Raised whether or not the dish matched, so a plate is shown either way.
            if (EventServePlate != null) {
                EventServePlate(Position, (int)currentDish);
            }

            if (success == true) {
                
                switch (currentDish) {
                    case Nationality.Germany:
                        soundzz.clip = germ;
                        soundzz.Play();
                        break;
                    case Nationality.Greece:
                        soundzz.clip = greeki;
                        soundzz.Play();
                        break;
                    case Nationality.Pakistan:
                        soundzz.clip = paki;
                        soundzz.Play();
                        break;
                    case Nationality.Sweden:
                        soundzz.clip = sweedy;
                        soundzz.Play();
                        break;
                    default:
                        break;
                }
                // These are ScoreManager's static counters; GameManager zeroes them when a round
                // starts.
                ScoreManager.satisfactionLevel++;
            } else {
                soundzz.clip = failzz;
                soundzz.Play();
                ScoreManager.dissatisfactionLevel++;
            }
                Debug.Log("Dish: " + currentDish + " - " + success);

        }
    }
}

/*
 * Spawns the waiter and announces readiness, spawns customers into a queue capped at eight on a
 * timer, and fills each seat from the front of the queue. A coroutine per seat waits for the
 * customer to arrive before marking them as at the bar. When a customer reports, seat -1 means an
 * angry queued guest, who is taken out of the queue. Any other seat means a seated guest, whose
 * plate is cleared and whose seat is refilled. Most methods do nothing while GameManager.IsRunning
 * is false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GGJ19.Home.Customer;
using GGJ19.Home.Waiter;
using UnityEngine;

public class TavernManager : MonoBehaviour {

    public GameObject WaiterPrefab;
    public List<GameObject> CustomerPrefabs;
    public WaiterBehaviour WaiterReference;
    /// <summary>
    /// A seat's index is its seat number and must line up with waiter positions and ListOfPlates.
    /// </summary>
    public List<Vector3> Seats;
    /// <summary>
    /// Queue slot i walks to Queue[i], so at most 8 slots are used.
    /// </summary>
    const int maxQueue = 8;
    public List<Vector3> Queue;
    public List<Vector3> EntrancePoints;
    public List<Vector3> ExitPoints;
    public List<GameObject> ListOfPlates;
    public List<GameObject> Dishes;
    bool setup;
    public Queue<CustomerBehaviour> CustomerQueue = new Queue<CustomerBehaviour>();


    public float NewCustomerSpawnTimer = 5f;
    float spawnTimer;
    
    public event Action TavernReady;

    /// <summary>
    /// The guard keeps the waiter from being spawned twice; TavernReady is raised synchronously
    /// before the flag is set.
    /// </summary>
    public void Setup() {
        if (setup) {
            return;
        }

        WaiterReference = Instantiate(WaiterPrefab).GetComponent<WaiterBehaviour>();
        WaiterReference.EventServePlate -= PlateServed;
        WaiterReference.EventServePlate += PlateServed;
        if (TavernReady != null) {
            TavernReady();
        }
        setup = true;
    }

    public void StartGame() {
        spawnTimer = 0f;
        // Each FillSeat runs up to its first wait as soon as it starts, so seat i appends its
        // customer at index i in loop order.
        WaiterReference.SeatedCustomer = new List<CustomerBehaviour>();
        for (int i = 0; i < Seats.Count; i++) {
            StartCoroutine(FillSeat(i));
        }
    }

    public void ResetGame() {
        // Stops pending FillSeat coroutines so a stale arrival wait cannot seat a destroyed
        // customer.
        StopAllCoroutines();
        while (CustomerQueue.Count > 0) {
            CustomerBehaviour customer = CustomerQueue.Dequeue();
            Destroy(customer.gameObject);
        }

        for (int i = 0; i < WaiterReference.SeatedCustomer.Count; i++) {
            if (WaiterReference.SeatedCustomer[i] != null) {
                Destroy(WaiterReference.SeatedCustomer[i].gameObject);
                WaiterReference.SeatedCustomer[i] = null;
            }
        }

        for (int i = 0; i < ListOfPlates.Count; i++) {
            if (ListOfPlates[i].transform.childCount > 0) {
                Destroy(ListOfPlates[i].transform.GetChild(0).gameObject);
            }
        }
    }

    public void NewCustomer() {
        if (!GGJ19.Home.Management.GameManager.IsRunning) {
            return;
        }

        // A full queue skips this spawn, but the spawn timer keeps running.
        if (CustomerQueue.Count >= maxQueue) {
            return;
        }
        // newCustomer is always null here, so a new guest is always spawned.
        CustomerBehaviour newCustomer = null;

        if (newCustomer == null) {
            newCustomer = Instantiate(CustomerPrefabs[UnityEngine.Random.Range(0, CustomerPrefabs.Count)],
                EntrancePoints[0], Quaternion.identity).GetComponent<CustomerBehaviour>();
        }

        // Subscribed at spawn so a queued customer who runs out of patience is reported with seat
        // -1.
        newCustomer.EventGotServed += CustomerServed;
        CustomerQueue.Enqueue(newCustomer);
        int slot = 0;
        // Every queued customer is sent again: existing ones step to their slot, and the new one
        // walks all entrance points first. With 2 already queued, the new one ends at Queue[2].
        foreach (CustomerBehaviour customer in CustomerQueue) {
            // Stopping the old move keeps two routines from moving the same transform.
            customer.StopAllCoroutines();
            List<Vector3> wayPoints = new List<Vector3>();
            if (customer == newCustomer) {
                foreach (Vector3 node in EntrancePoints) {
                    wayPoints.Add(node);
                }
            }
            wayPoints.Add(Queue[slot]);
            customer.MoveTo(wayPoints);
            slot++;
        }
    }

    public IEnumerator FillSeat(int index) {
        if (!GGJ19.Home.Management.GameManager.IsRunning) {
            yield break;
        }

        // An empty queue gets a customer at once so Dequeue has someone to take.
        if (CustomerQueue.Count <= 0) {
            NewCustomer();
        }

        CustomerBehaviour nextToSeat = CustomerQueue.Dequeue();
        nextToSeat.StopAllCoroutines();
        nextToSeat.MoveTo(new List<Vector3>() { Seats[index] });
        UpdateQueuePositions();
        // Appends on the first fill of a seat and overwrites when the seat is refilled later.
        if (WaiterReference.SeatedCustomer.Count <= index) {
            WaiterReference.SeatedCustomer.Add(nextToSeat);
        } else {
            WaiterReference.SeatedCustomer[index] = nextToSeat;
        }
        
        // The seat number is set only after arrival, so a guest walking to a seat still reports
        // seat -1.
        yield return new WaitUntil(() => { return nextToSeat.transform.position == Seats[index]; });
        StartCoroutine(nextToSeat.LookInDirection(Vector3.right));
        nextToSeat.Status = CustomerState.Bar;
        nextToSeat.SeatNumber = index;
        // Removing before adding leaves a single subscription, even though NewCustomer already
        // added one.
        nextToSeat.EventGotServed -= CustomerServed;
        nextToSeat.EventGotServed += CustomerServed;
    }

    void CustomerServed(int seat) {
        if (!GGJ19.Home.Management.GameManager.IsRunning) {
            return;
        }

        CustomerBehaviour destroyCustomer = null;

        // Seat -1 means a queued guest lost patience: the one that turned angry leaves the queue.
        if (seat == -1) {
            // Takes the first angry customer in the queue; if there is none, the report is
            // ignored.
            destroyCustomer = CustomerQueue.FirstOrDefault(c => c.Status == CustomerState.Angry);
            if (destroyCustomer == null) {
                return;
            }
            // Queue has no removal by value, so it is rebuilt without that customer, keeping the
            // order.
            CustomerQueue = new Queue<CustomerBehaviour>(CustomerQueue.Where(c => c != destroyCustomer));
            UpdateQueuePositions();

        } else {
            destroyCustomer = WaiterReference.SeatedCustomer[seat];
        }
        // When the exit walk ends, the customer destroys itself.
        destroyCustomer.EventMovementDone -= destroyCustomer.DestroyCustomer;
        destroyCustomer.EventMovementDone += destroyCustomer.DestroyCustomer;
        destroyCustomer.MoveTo(ExitPoints);

        if (seat != -1) {
            // Clears the plate left at this seat.
            if (ListOfPlates[seat].transform.childCount > 0) {
                Destroy(ListOfPlates[seat].transform.GetChild(0).gameObject);
            }
            WaiterReference.SeatedCustomer[seat] = null;
            StartCoroutine(FillSeat(seat));
        }


    }
    /// <summary>
    /// Places the dish for type on the plate at position, centered by the zero local position.
    /// </summary>
    void PlateServed(int position, int type) {
        if (!GGJ19.Home.Management.GameManager.IsRunning) {
            return;
        }

        GameObject food = Instantiate(Dishes[type], ListOfPlates[position].transform);
        food.transform.localPosition = Vector3.zero;
    }

    void UpdateQueuePositions() {
        if (!GGJ19.Home.Management.GameManager.IsRunning) {
            return;
        }

        int slot = 0;
        foreach (CustomerBehaviour customer in CustomerQueue) {
            customer.StopAllCoroutines();
            customer.MoveTo(new List<Vector3>() {
                Queue[slot]
            });
            slot++;
        }
    }

    private void Update() {
        if (!GGJ19.Home.Management.GameManager.IsRunning) {
            return;
        }

        spawnTimer += Time.deltaTime;
        if (spawnTimer >= NewCustomerSpawnTimer) {
            NewCustomer();
            // Subtracting rather than zeroing keeps the overshoot: at 5.02 with a 5-second
            // interval, 0.02 carries into the next count.
            spawnTimer -= NewCustomerSpawnTimer;
        }
    }
}

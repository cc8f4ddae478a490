/*
 * Plays the example's tavern through key presses and waits, one test per game rule, and reads the
 * results from the Tavern's fields and from the manager's and waiter's lists. Each test builds a
 * fresh scene in its field initializer, as Tavern.Load clears the engine's world, but static state
 * such as GameManager.IsRunning and ScoreManager's levels outlives a test, so Dispose runs the
 * session to its end. The helpers act only through keys, one frame each: Serve steps right until
 * the waiter reaches the seat, presses ctrl until the tray holds the dish, then presses space.
 * Every wait is counted in frames of 1/30 s.
 */
using System;
using System.Linq;
using GGJ19.Home.Customer;
using GGJ19.Home.Management;
using UnityEngine;
using Xunit;

/// <summary>One test for each thing the game does, through the example's scene and the stand-in's frame loop.</summary>
public class GameTests : IDisposable {
    readonly Tavern tavern = Tavern.Load();

    public void Dispose() {
        // GameManager.IsRunning is static: each test ends its session.
        while (GameManager.IsRunning) {
            // Each call runs 30 frames; if the test never started a session, the loop does not
            // run.
            tavern.Wait(1f);
        }
    }

    CustomerBehaviour Seat(int index) {
        return tavern.Waiter.SeatedCustomer[index];
    }

    /// <summary>
    /// 6.5 s is long enough for the first four guests to reach their seats and turn to the bar, as
    /// another test checks.
    /// </summary>
    void StartAndSeat() {
        tavern.Press(KeyCode.Space);
        tavern.Wait(6.5f);
    }

    /// <summary>
    /// Only right is pressed, so a seat left of the waiter is reached by wrapping past the last
    /// stop; ctrl cycles through all four dishes, so every Nationality can be reached on the tray.
    /// </summary>
    void Serve(int seat, Nationality dish) {
        while (tavern.Waiter.Position != seat) {
            tavern.Press(KeyCode.RightArrow);
        }
        while (tavern.Tray() != dish.ToString()) {
            tavern.Press(KeyCode.LeftControl);
        }
        tavern.Press(KeyCode.Space);
    }

    bool WaitFor(Func<bool> condition, float seconds) {
        // Stops at the first frame where the condition holds; with 2 s this runs at most about 60
        // frames.
        for (float waited = 0f; waited < seconds && !condition(); waited += Tavern.Frame) {
            tavern.Wait(Tavern.Frame);
        }
        // The condition is checked again, so one that becomes true on the last frame still counts.
        return condition();
    }

    void SetPatience(float patience) {
        // Only the prefabs change: guests instantiated after this call get the new patience, while
        // those already in the scene keep theirs.
        foreach (GameObject prefab in tavern.Manager.CustomerPrefabs) {
            prefab.GetComponent<CustomerBehaviour>().Patience = patience;
        }
    }

    [Fact]
    public void SpaceStartsASessionAndFillsEverySeat() {
        // Set beforehand so the test shows that space resets the level to 0.
        ScoreManager.satisfactionLevel = 3;
        tavern.Press(KeyCode.Space);
        Assert.True(GameManager.IsRunning);
        Assert.Equal(0f, tavern.FinalPanel.alpha);
        Assert.Equal(0, ScoreManager.satisfactionLevel);
        CustomerBehaviour[] guests = tavern.Waiter.SeatedCustomer.ToArray();
        // All four seats are filled in the frame of the press itself.
        Assert.Equal(4, guests.Length);
        tavern.Wait(6.5f);
        for (int i = 0; i < 4; i++) {
            Assert.True(guests[i].transform.position == tavern.Manager.Seats[i]);
        }

        // The panel is forced visible to show that a space during a session hides it; seats 1 to 3
        // keep their guests and the clock goes on to 83, while seat 0, where the waiter stands, is
        // not compared.
        tavern.FinalPanel.alpha = 1f;
        tavern.Press(KeyCode.Space);
        Assert.Equal(0f, tavern.FinalPanel.alpha);
        Assert.Equal(guests.Skip(1), tavern.Waiter.SeatedCustomer.Skip(1));
        Assert.Equal("83", tavern.TimeText.text);
    }

    [Fact]
    public void TheClockCountsDownAndTheEndStopsEverythingUntilSpace() {
        tavern.Press(KeyCode.Space);
        tavern.Wait(4.5f);
        // The clock shows whole seconds, counting down from the start of the session.
        Assert.Equal("85", tavern.TimeText.text);
        // One right dish before the clock runs out gives a final score of 1.
        Serve(0, Seat(0).Nationality);
        tavern.Wait(86f);
        Assert.False(GameManager.IsRunning);
        Assert.Equal("0", tavern.TimeText.text);
        Assert.Equal(1f, tavern.FinalPanel.alpha);
        Assert.Equal("1", tavern.FinalScore.text);

        CustomerBehaviour[] guests = tavern.Waiter.SeatedCustomer.Concat(tavern.Manager.CustomerQueue).ToArray();
        CustomerBehaviour[] atBar = guests.Where(g => g.Status == CustomerState.Bar).ToArray();
        // After the end, arrows do not move the waiter and no guest leaves its place or state for
        // 10 s.
        tavern.Press(KeyCode.RightArrow);
        tavern.Wait(10f);
        Assert.Equal(0, tavern.Waiter.Position);
        Assert.Equal(guests, tavern.Waiter.SeatedCustomer.Concat(tavern.Manager.CustomerQueue));
        Assert.All(atBar, g => Assert.Equal(CustomerState.Bar, g.Status));

        // A space after the end starts a new session: the score text returns to "0" and every
        // guest of the old session is destroyed.
        tavern.Press(KeyCode.Space);
        tavern.Wait(Tavern.Frame);
        Assert.True(GameManager.IsRunning);
        Assert.Equal("0", tavern.ScoreText.text);
        Assert.All(guests, g => Assert.False(g));
    }

    [Fact]
    public void RightAndLeftSnapTheWaiterBetweenSeatsAndTheCameraFollows() {
        // Before a session starts, arrows do not move the waiter.
        tavern.Press(KeyCode.RightArrow);
        Assert.Equal(0, tavern.Waiter.Position);
        tavern.Press(KeyCode.Space);
        tavern.Press(KeyCode.RightArrow);
        Assert.Equal(1, tavern.Waiter.Position);
        Assert.True(tavern.Waiter.transform.position == new Vector3(2f, 0f, 1f));
        // Two lefts from stop 1 go to stop 0 and then wrap to stop 3.
        tavern.Press(KeyCode.LeftArrow);
        tavern.Press(KeyCode.LeftArrow);
        Assert.Equal(3, tavern.Waiter.Position);
        Assert.True(tavern.Waiter.transform.position == new Vector3(2f, 0f, 3f));

        Func<float> gap = () => {
            // The distance, summed over the axes, between the camera and the waiter plus the
            // camera's start offset.
            Vector3 d = tavern.Waiter.transform.position + new Vector3(20f, 25.5f, 10f) - tavern.Camera.position;
            return Math.Abs(d.x) + Math.Abs(d.y) + Math.Abs(d.z);
        };
        float before = gap();
        tavern.Wait(1f);
        // After 1 s the camera has closed only 10 to 20 percent of that distance, so it eases
        // toward the waiter instead of snapping.
        Assert.InRange(gap(), 0.8f * before, 0.9f * before);
    }

    [Fact]
    public void CtrlCyclesTheDishOnTheTray() {
        // One more frame after Load is needed before the first dish, Germany, is on the tray.
        tavern.Wait(Tavern.Frame);
        Assert.Equal("Germany", tavern.Tray());
        // Four presses go round all the dishes back to Germany, and the tray always holds exactly
        // one dish.
        foreach (string dish in new[] { "Greece", "Pakistan", "Sweden", "Germany" }) {
            tavern.Press(KeyCode.LeftControl);
            Assert.Equal(dish, tavern.Tray());
            Assert.Equal(1, tavern.Waiter.ServingTray.transform.childCount);
        }
    }

    [Fact]
    public void ServingTheRightDishPleasesAndAWrongOneAngers() {
        StartAndSeat();
        CustomerBehaviour pleased = Seat(0);
        Serve(0, pleased.Nationality);
        Assert.Equal(CustomerState.Happy, pleased.Status);
        Assert.Equal(1, ScoreManager.satisfactionLevel);
        // The clip names follow the Nationality order, so the guest's nationality picks its own
        // sound.
        Assert.Equal(new[] { "germ", "greeki", "paki", "sweedy" }[(int)pleased.Nationality], tavern.Waiter.soundzz.clip.name);
        Assert.True(GameObject.Find("hearts(Clone)").GetComponent<ParticleSystem>().isPlaying);
        Assert.Equal(pleased.Nationality + "(Clone)", tavern.Manager.ListOfPlates[0].transform.GetChild(0).gameObject.name);

        CustomerBehaviour angered = Seat(1);
        // The next nationality, wrapping at 4: a Sweden guest (3) gets Germany (0).
        Nationality wrong = (Nationality)(((int)angered.Nationality + 1) % 4);
        Serve(1, wrong);
        Assert.Equal(CustomerState.Angry, angered.Status);
        Assert.Equal(1, ScoreManager.dissatisfactionLevel);
        Assert.Equal("failzz", tavern.Waiter.soundzz.clip.name);
        Assert.Equal(1, angered.AngrySpawner.transform.childCount);
        Assert.Equal(wrong + "(Clone)", tavern.Manager.ListOfPlates[1].transform.GetChild(0).gameObject.name);
    }

    [Fact]
    public void AGuestStillWalkingOrAlreadyServedIsNotServed() {
        tavern.Press(KeyCode.Space);
        // The second space comes while the guest is still walking in, so nothing is served and the
        // plate stays empty.
        tavern.Press(KeyCode.Space);
        Assert.Equal(CustomerState.Queue, Seat(0).Status);
        Assert.Equal(0, tavern.Manager.ListOfPlates[0].transform.childCount);
        tavern.Wait(6.5f);
        Serve(0, Seat(0).Nationality);
        // Space on a guest already served counts nothing more and adds no second dish.
        tavern.Press(KeyCode.Space);
        Assert.Equal(1, ScoreManager.satisfactionLevel);
        Assert.Equal(0, ScoreManager.dissatisfactionLevel);
        Assert.Equal(1, tavern.Manager.ListOfPlates[0].transform.childCount);
    }

    [Fact]
    public void AGuestArrivesEveryFiveSecondsAndTheQueueMovesUp() {
        // A patience of 100 keeps every guest from leaving during this test.
        SetPatience(100f);
        tavern.Press(KeyCode.Space);
        // No one queues before 5 s; by 10.4 s two guests have come, one every five seconds.
        tavern.Wait(4.9f);
        Assert.Empty(tavern.Manager.CustomerQueue);
        tavern.Wait(5.5f);
        CustomerBehaviour[] queued = tavern.Manager.CustomerQueue.ToArray();
        Assert.Equal(2, queued.Length);
        tavern.Wait(1.5f);
        Assert.True(queued[0].transform.position == tavern.Manager.Queue[0]);
        Assert.True(queued[1].transform.position == tavern.Manager.Queue[1]);

        Serve(0, Seat(0).Nationality);
        // Serving frees seat 0; within 2 s the first queued guest takes it and the second moves up
        // to slot 0.
        tavern.Wait(2f);
        Assert.Equal(new[] { queued[1] }, tavern.Manager.CustomerQueue);
        Assert.True(queued[1].transform.position == tavern.Manager.Queue[0]);
    }

    [Fact]
    public void AFreeSeatTakesTheFirstQueuedGuestWhoTurnsToTheBar() {
        tavern.Press(KeyCode.Space);
        // On the frame of the press, the guest for seat 3 has no seat number yet.
        Assert.Equal(-1, Seat(3).SeatNumber);
        tavern.Wait(6.5f);
        for (int i = 0; i < 4; i++) {
            Assert.Equal(CustomerState.Bar, Seat(i).Status);
            Assert.Equal(i, Seat(i).SeatNumber);
            // Every seated guest faces +x, toward the plates and the waiter.
            Assert.True(Seat(i).transform.forward == Vector3.right);
        }
        Seat(1).transform.Rotate(Vector3.up, 5f);
        // The check comes before any frame, so the 5° turn back is finished in the part
        // StartCoroutine runs at once.
        Seat(1).StartCoroutine(Seat(1).LookInDirection(Vector3.right));
        Assert.True(Seat(1).transform.forward == Vector3.right);

        // At 10.5 s, seat 0's guest is about to leave and the first guest in the queue takes its
        // place.
        tavern.Wait(4f);
        CustomerBehaviour first = tavern.Manager.CustomerQueue.Peek();
        CustomerBehaviour leaving = Seat(0);
        Assert.True(WaitFor(() => Seat(0) != leaving, 2f));
        Assert.Same(first, Seat(0));
        Assert.True(WaitFor(() => first.Status == CustomerState.Bar, 3f));
        Serve(0, first.Nationality);
        Assert.Equal(CustomerState.Happy, first.Status);
    }

    [Fact]
    public void ASeatedGuestOutOfPatienceBobsHarderThenLeavesAngry() {
        tavern.Press(KeyCode.Space);
        tavern.Wait(5f);
        CustomerBehaviour guest = Seat(0);
        Assert.False(guest.UpDown.Impatient);
        Assert.True(WaitFor(() => guest.UpDown.Impatient, 3f));
        // One more frame lets the bobbing pick up the impatient speed and height.
        tavern.Wait(Tavern.Frame);
        Assert.Equal(10f, guest.UpDown.Speed);
        Assert.Equal(1.5f, guest.UpDown.Height);

        // The guest turns angry while still in its seat, is replaced by a new guest, and is
        // destroyed within 6 s at the last exit point.
        Assert.True(WaitFor(() => guest.Status == CustomerState.Angry, 6f));
        Assert.NotNull(Seat(0));
        Assert.NotSame(guest, Seat(0));
        Assert.True(WaitFor(() => !guest, 6f));
        Assert.True(guest.transform.position == tavern.Manager.ExitPoints[1]);
    }

    [Fact]
    public void AQueuedGuestOutOfPatienceLeavesTheQueue() {
        SetPatience(100f);
        tavern.Press(KeyCode.Space);
        // After 6 s only the guest that came at 5 s has the high patience; everyone arriving later
        // gets 10.
        tavern.Wait(6f);
        SetPatience(10f);
        tavern.Wait(23f);
        CustomerBehaviour[] queued = tavern.Manager.CustomerQueue.ToArray();
        // At 29 s five guests wait; the second, the first to come with a patience of 10, is the
        // first to run out.
        Assert.Equal(5, queued.Length);
        Assert.True(WaitFor(() => !tavern.Manager.CustomerQueue.Contains(queued[1]), 2f));
        // The others keep their order, and the guest behind moves up into slot 1.
        Assert.Equal(new[] { queued[0] }.Concat(queued.Skip(2)), tavern.Manager.CustomerQueue.Take(4));
        Assert.Equal(CustomerState.Angry, queued[1].Status);
        Assert.True(WaitFor(() => queued[2].transform.position == tavern.Manager.Queue[1], 1f));
        Assert.True(WaitFor(() => !queued[1], 8f));
        Assert.True(queued[1].transform.position == tavern.Manager.ExitPoints[1]);
    }

    [Fact]
    public void AServedGuestLeavesThroughTheExitAfterItsReaction() {
        StartAndSeat();
        CustomerBehaviour pleased = Seat(0);
        CustomerBehaviour angered = Seat(1);
        Serve(0, pleased.Nationality);
        // A pleased guest stays on its seat for at least half a second.
        tavern.Wait(0.5f);
        Assert.Same(pleased, Seat(0));
        Serve(1, (Nationality)(((int)angered.Nationality + 1) % 4));
        // 1.2 s later both seats hold new guests and both plates are empty.
        tavern.Wait(1.2f);
        for (int i = 0; i < 2; i++) {
            Assert.NotNull(Seat(i));
            Assert.Equal(0, tavern.Manager.ListOfPlates[i].transform.childCount);
        }
        Assert.NotSame(pleased, Seat(0));
        Assert.NotSame(angered, Seat(1));
        // Both guests walk out and are destroyed within 7 s, ending at the last exit point.
        Assert.True(WaitFor(() => !pleased && !angered, 7f));
        Assert.True(pleased.transform.position == tavern.Manager.ExitPoints[1]);
    }

    [Fact]
    public void TheScoreTextShowsTheSatisfiedGuests() {
        StartAndSeat();
        Assert.Equal("0", tavern.ScoreText.text);
        Serve(0, Seat(0).Nationality);
        // The score text changes on the frame after the serve.
        tavern.Wait(Tavern.Frame);
        Assert.Equal("1", tavern.ScoreText.text);
    }

    [Fact]
    public void TheLightFlickersTheSignPulsatesAndGuestsBob() {
        tavern.Press(KeyCode.Space);
        tavern.Wait(1f);
        float intensity = tavern.Light.intensity;
        Assert.InRange(intensity, 4f, 5f);
        // The sign's x scale follows sin(3t) + 1, compared to four decimals.
        Assert.Equal(Mathf.Sin(Time.time * 3) + 1f, tavern.Sign.localScale.x, 4);
        Transform model = Seat(0).UpDown.transform;
        float height = model.position.y;
        tavern.Wait(0.2f);
        Assert.NotEqual(intensity, tavern.Light.intensity);
        Assert.NotEqual(height, model.position.y);
        // The bobbing model moves but stays within half a unit of y = 0.
        Assert.InRange(model.position.y, -0.5f, 0.5f);
    }
}

/*
 * Checks SnapMovement stepping over a position list with and without Loop, and which InputHandler
 * event fires in each frame that Engine steps with held keys.
 */
using System.Collections.Generic;
using GGJ19.Home.Management;
using GGJ19.Home.Waiter;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RuleTests {
    /// <summary>
    /// Three points on the z axis give the valid indices 0 to 2.
    /// </summary>
    static SnapMovement Snap(bool loop) {
        SnapMovement movement = new GameObject("waiter").AddComponent<SnapMovement>();
        movement.Positions = new List<Vector3> { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 1f), new Vector3(0f, 0f, 2f) };
        movement.Loop = loop;
        return movement;
    }

    [Fact]
    public void SnapMovementWrapsWithLoopAndStopsAtTheEndsWithout() {
        SnapMovement looping = Snap(true);
        // From index 0, Previous wraps to 2, then Next wraps back to 0.
        Assert.True(looping.Previous());
        Assert.Equal(2, looping.GetIndex());
        Assert.True(looping.transform.position == looping.Positions[2]);
        Assert.True(looping.Next());
        Assert.Equal(0, looping.GetIndex());
        Assert.True(looping.transform.position == looping.Positions[0]);

        SnapMovement bounded = Snap(false);
        // At index 0 Previous fails; two Next calls reach 2, and a third fails and stays there.
        Assert.False(bounded.Previous());
        Assert.True(bounded.Next());
        Assert.True(bounded.Next());
        Assert.False(bounded.Next());
        Assert.Equal(2, bounded.GetIndex());
        Assert.True(bounded.transform.position == bounded.Positions[2]);
    }

    [Fact]
    public void InputHandlerRaisesOneEventAFrameInTheOrderSpaceCtrlRightLeft() {
        var player = new GameObject("player");
        InputHandler input = player.AddComponent<InputHandler>();
        var raised = new List<string>();
        input.EventSpace += () => raised.Add("space");
        input.EventCtrl += () => raised.Add("ctrl");
        input.EventRight += () => raised.Add("right");
        input.EventLeft += () => raised.Add("left");
        Engine.Load(player);

        // Each frame drops one key; frame one holds all four yet only space is expected, and the
        // empty last frame adds nothing.
        Engine.Step(0.1f, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.RightControl, KeyCode.Space);
        Engine.Step(0.1f, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.LeftControl);
        Engine.Step(0.1f, KeyCode.LeftArrow, KeyCode.RightArrow);
        Engine.Step(0.1f, KeyCode.LeftArrow);
        Engine.Step(0.1f);

        Assert.Equal(new[] { "space", "ctrl", "right", "left" }, raised);
    }
}

/*
 * Each test starts a fresh session through Play, builds the scene with "click Start" or a prepared
 * command list, and then looks objects up by name. It calls their methods directly or sets private
 * fields, so it can reach cases that plain input never would. Results are checked either on the
 * component's own state or on the printed screen.
 */
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and refusals that the jobs rest on.</summary>
public class RuleTests : Play
{
    [Fact]
    public void NoiseMeterClampsDecaysFailsOnceAndThenFreezes()
    {
        Run("click Start");
        var meter = Get<NoiseMeter>("NoiseMeter");
        int fails = 0;
        meter.OnFailed += () => fails++;

        meter.AddNoise(0.6f);
        // The test expects a negative amount to leave the level at 0.6 rather than lower it.
        meter.AddNoise(-1f);
        Assert.Equal(0.6f, meter.Noise01);
        // Over one second the level is expected to fall from 0.6 to about 0.25.
        Run("wait 1");
        Assert.Equal(0.25f, meter.Noise01, 2);

        // 0.25 + 0.9 = 1.15, which is expected to clamp to 1.
        meter.AddNoise(0.9f);
        Assert.Equal(1f, meter.Noise01);
        // Once the level has failed, more noise and a second Fail must not raise OnFailed again,
        // and a further second must not lower the level from 1.
        meter.AddNoise(0.5f);
        meter.Fail();
        Run("wait 1");
        Assert.Equal((1, 1f), (fails, meter.Noise01));
    }

    [Theory]
    [InlineData("hold W 0.5", 0.85f * 0.5f)]
    [InlineData("hold W+LeftControl 0.5", -0.35f * 0.5f)]
    [InlineData("hold LeftControl 0.5", -0.25f * 0.5f)]
    public void CatVigilanceRisesOnlyWhileWalkingNear(string command, float change)
    {
        Run("click Start", "goto Cat");
        // Puts the player at a fixed spot and lets one short frame pass before the vigilance is
        // read.
        PlayerBody.position = new Vector3(5, 0, -8);
        Run("wait 0.02");
        var cat = Get<CatVigilanceZone>("Cat");
        // Starting from 0.5 leaves room for both rises and falls; for example, 0.5 + 0.425 must
        // land within 0.915 to 0.935.
        Set(cat, "_vigilance", 0.5f);

        Run(command);
        Assert.InRange(cat.Vigilance01, 0.49f + change, 0.51f + change);
    }

    [Fact]
    public void ClockStopsResumesResetsAndFreezesWhileAFailRuns()
    {
        Run("click Start");
        var timer = Get<MidnightLevelTimer>("Timer");
        // Stopped for two seconds, the clock still shows its start time; one second after resuming
        // it is one second later.
        timer.StopTimer();
        Assert.Contains("Clock: 23:58:30", Run("wait 2"));
        timer.ResumeTimer();
        Assert.Contains("Clock: 23:58:31", Run("wait 1"));
        timer.ResetTimer();
        Assert.Contains("Clock: 23:58:30", Run("wait 0.02"));

        // While a fail runs, the clock is expected to stay at its start time.
        Get<NoiseMeter>("NoiseMeter").Fail();
        Assert.Contains("Clock: 23:58:30", Run("wait 1.5"));
    }

    [Fact]
    public void CoffeeMachineRefusesEmptyHandsWhileBusyAndWithHandsFull()
    {
        Assert.Contains("Prompt: Поставить стакан (E)", Run("click Start", "goto Machine", "press E"));

        // Of the three extra presses on the busy machine, only one brew sound may appear.
        var brewing = RunAll("goto Cup", "press E", "goto Machine", "press E", "press E", "press E");
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(brewing, "sound CoffeeMachine: brew"));

        var cup = Get<CoffeeCupController>("Cup");
        Run("wait 3.2", "goto Lid", "press E", "goto Machine", "press E", "wait 0.5");
        // Holding the toy, pressing E on the machine must leave the cup inside it.
        Run("goto Toy", "press E", "wait 2.5", "goto Machine", "press E");
        Assert.True(cup.IsInMachine);
        Assert.Equal("Toy", HorrorPickupItem.CurrentlyHeld.name);
    }

    [Fact]
    public void DoorAndCutsceneRefuseBeforeTheLetterIsPlaced()
    {
        Run("click Start", "goto Door", "press E");
        // Play is called directly; without the letter, the camera, HUD, father and player control
        // must stay as they were.
        Get<WinCutsceneCode>("WinCutscene").Play();
        var screen = Run("wait 1");

        Assert.Contains("camera FpsCam", screen);
        Assert.True(Find("HUD").activeSelf);
        Assert.False(Find("Father").activeSelf);
        Assert.True(Get<FpsCharacter>("Player").enabled);
    }

    [Fact]
    public void ChimneyRefusesWithoutTheGift()
    {
        Assert.DoesNotContain("Prompt:", Run("click Start", "goto Roof"));
        Assert.Contains("Prompt: Отпустить (E)", Run("goto Toy", "press E", "wait 2.5", "goto Roof"));
        // Interact is called directly even though no gift is held.
        Get<ChimneyEnterInteractable>("Chimney").Interact(Get<PlayerInteractor>("Main Camera"));
        Assert.Contains("player (50.00, 4.00, 0.00)", Run("wait 3"));
    }

    [Fact]
    public void ChaseCatchWinsOverLoseAndIsFinal()
    {
        Run(CoffeeGiven);
        var chase = Get<HorrorChaseManager>("Chase");
        // A lose distance of 1 lets the catch happen, and after it a new StartChase must neither
        // restart the chase nor fire the stop event.
        Set(chase, "_loseDistance", 1f);
        int stops = 0;
        chase.OnChaseStopped.AddListener(() => stops++);

        Assert.Contains("CaughtText: Тебя поймали!", Run("wait 5.2"));
        chase.StartChase();
        Assert.False(chase.IsChasing);
        Assert.Equal(0, stops);
    }

    [Fact]
    public void PanelsIgnoreUnknownIdOrIndexAndALaterShowCancelsADelayedOne()
    {
        Run("click Start");
        var panels = Get<HorrorUIPanelController>("Panels");
        // An unknown id and an out-of-range index are expected to leave the run panel showing.
        panels.ShowPanelById("run");
        panels.ShowPanelById("nope");
        panels.ShowPanelByIndex(5);
        Assert.Contains("RunText: Беги!", Run("wait 0.02"));

        // The later show must cancel the caught panel that was delayed by half a second.
        panels.ShowPanelByIdWithDelay("caught", 0.5f);
        panels.ShowPanelByIndexWithDelayAndText(0, 0f, "Свой текст");
        var screen = Run("wait 1");
        Assert.Contains("RunText: Свой текст", screen);
        Assert.DoesNotContain("CaughtText", screen);
    }

    [Fact]
    public void OnlyOnePickupItemIsHeldWhileTheBallHasItsOwnHand()
    {
        Run("click Start", "goto Cup", "press E");
        var interactor = Get<PlayerInteractor>("Main Camera");
        // With the cup already held, taking the lid must keep the cup in hand.
        Get<HorrorPickupItem>("Lid").Interact(interactor);
        Assert.Equal("Cup", HorrorPickupItem.CurrentlyHeld.name);

        // The ball keeps its own held item, so it can be picked up while another item is held.
        Get<PickupItemSmooth>("Ball").Interact(interactor);
        Assert.Equal("Ball", PickupItemSmooth.CurrentlyHeld.name);
    }
}

/*
 * Plays the game through text commands (click, goto, press, hold, wait, look) passed to Run or
 * RunAll, then checks the returned screen text and the state of objects looked up by name with Get
 * and Find. Each test begins at the main menu with "click Start" or with a prepared sequence such
 * as CoffeeGiven, and some assign a new Session to begin again within the same test. Time adds up
 * across commands, so each wait and hold is sized to fall just before or just after a timed event.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each job of the game, played as the start plays it.</summary>
public class JobTests : Play
{
    [Fact]
    public void Job01_MainMenuStartsTheGameOrQuits()
    {
        var screen = Run("click Start");
        Assert.Contains("| Game |", screen);
        // The level clock starts at 23:58:30, which puts midnight 90 seconds after Start, the
        // timing Job08 relies on.
        Assert.Contains("Clock: 23:58:30", screen);

        // A new Session starts over, so Exit is clicked on a fresh main menu rather than in the
        // level that Start opened.
        Session = new Session();
        Assert.EndsWith("quit\n", Run("click Exit"));
    }

    [Fact]
    public void Job02_WalkSneakJumpAndLook()
    {
        Run("click Start");
        var fps = Get<FpsCharacter>("Player");
        int jumps = 0, landings = 0;
        fps.OnJumped += () => jumps++;
        fps.OnLanded += impact => landings++;

        Run("hold W 1");
        // The player starts at the origin (see Job07), so one second forward at walking pace
        // giving z = 3.5 means 3.5 units per second.
        Assert.Equal(3.5f, PlayerBody.position.z, 2);
        Assert.True(Get<Animator>("Legs").GetFloat("Move") > 0.9f);
        Run("hold W+LeftControl 1");
        // Sneaking adds 1.5 units in the next second (3.5 to 5), a sneak speed of 1.5 units per
        // second.
        Assert.Equal(5f, PlayerBody.position.z, 2);
        Assert.True(Get<Animator>("Legs").GetBool("Sneak"));

        Run("press Space");
        Assert.True(PlayerBody.position.y > 0.05f);
        Run("wait 1");
        // One second covers the whole jump: exactly one jump and one landing are counted, and the
        // body is back at y = 0.
        Assert.Equal((1, 1), (jumps, landings));
        Assert.Equal(0f, PlayerBody.position.y, 3);

        Run("look 90 0");
        Assert.Equal(90f, PlayerBody.eulerAngles.y, 1);
    }

    [Fact]
    public void Job03_PromptOfWhatIsInReach()
    {
        Assert.Contains("Prompt: Взять (E)", Run("click Start", "goto Cup"));
        Assert.DoesNotContain("Prompt:", Run("goto Start"));
    }

    [Fact]
    public void Job04_CarryOneItemInspectFirstDropAndBallToHand()
    {
        Run("click Start", "goto Toy", "press E", "wait 0.5");
        // Half a second after pick-up the toy sits at the InspectPoint, and two seconds later the
        // release prompt shows; going to the cup keeps that prompt because the toy is still the
        // held item.
        Assert.Equal(0f, Vector3.Distance(Find("Toy").transform.position, Find("InspectPoint").transform.position), 2);
        Assert.Contains("Prompt: Отпустить (E)", Run("wait 2"));
        Assert.Contains("Prompt: Отпустить (E)", Run("goto Cup"));

        var letGo = Find("Toy").transform.position;
        Run("press E", "wait 1");
        Assert.True(HorrorPickupItem.CurrentlyHeld == null);
        // The let-go toy comes to rest at height 0.075 and more than one unit further along z than
        // where it was released, so it is thrown forward rather than dropped in place.
        Assert.Equal(0.075f, Find("Toy").transform.position.y, 2);
        Assert.True(Find("Toy").transform.position.z > letGo.z + 1f);

        Run("goto Ball", "press E", "wait 0.5");
        Assert.Equal(Find("HandPoint").transform, Find("Ball").transform.parent);

        // Another script takes the held cup away by clearing CurrentlyHeld: the cup stays, the lid can be taken.
        Run("goto Cup", "press E", "wait 0.5");
        HorrorPickupItem.CurrentlyHeld = null;
        var left = Find("Cup").transform.position;
        Run("goto Lid", "press E");
        Assert.Equal(left, Find("Cup").transform.position);
        Assert.Equal("Lid", HorrorPickupItem.CurrentlyHeld.name);
    }

    [Fact]
    public void Job05_NoiseOfStepsBoardZonesAndJumpFades()
    {
        Run("click Start", "goto Board");
        var board = RunAll("hold W 1");
        Assert.Contains("sound CreakyBoard: creak", board);
        Assert.Contains("sound Player: step_wood", board);

        var toys = Run("goto Toys", "hold W 1");
        // Value reads the NoiseFill figure from the returned text; a second among the toys must
        // read at least 0.3 higher than a second on the creaky board.
        Assert.True(Value(toys, "NoiseFill") > Value(board, "NoiseFill") + 0.3f);
        var fill = Get<Image>("NoiseFill");
        // At that noise level the fill colour's green part is below 0.5 and the bar is off its
        // zero x position; three seconds of standing still bring the reading back to 0.
        Assert.True(fill.color.g < 0.5f);
        Assert.NotEqual(0f, Get<RectTransform>("NoiseBar").anchoredPosition.x);
        Assert.Equal(0f, Value(Run("wait 3"), "NoiseFill"), 2);

        Run("press Space", "wait 1");
        // A jump and its landing alone lift the meter above 0.3.
        Assert.True(Get<NoiseMeter>("NoiseMeter").Noise01 > 0.3f);

        Get<FootstepNoiseEmitter_FpsCharacter>("Player").SetSurface(FootstepNoiseEmitter_FpsCharacter.SurfaceType.Carpet);
        Assert.Contains("sound Player: step_carpet", RunAll("hold D 0.5"));
    }

    [Fact]
    public void Job06_SleepingCatWakesWhenWalkedPast()
    {
        Run("click Start", "goto Cat", "hold W+LeftControl 1");
        var cat = Get<CatVigilanceZone>("Cat");
        // Sneaking through the zone keeps vigilance at exactly 0 even though IsPlayerInside is
        // true; walking at full pace then raises the cat fill above 0.3 within half a second and
        // wakes the cat within another 1.5.
        Assert.True(cat.IsPlayerInside);
        Assert.Equal(0f, cat.Vigilance01);

        Assert.True(Value(Run("hold W 0.5"), "CatFill") > 0.3f);
        var woke = RunAll("hold W 1.5");
        Assert.Contains("sound Cat: meow", woke);
        Assert.Contains("FailText: Тебя спалили! Хо-хо-хо!", woke);
    }

    [Fact]
    public void Job07_CaughtByNoiseClapsStopsControlsAndRestarts()
    {
        Run("click Start", "goto Toys", "hold W 1", "goto Squeaky");
        var fail = RunAll("hold W 1");
        Assert.Contains("FailText: Тебя спалили! Хо-хо-хо!", fail);
        Assert.Contains("sound Santa: clap", fail);
        Assert.Contains("sound FailHandler: hoho", fail);
        // Being caught turns off movement, looking and interaction; 2.5 seconds later the level
        // restarts with the player at the origin and movement on again.
        Assert.False(Get<FpsCharacter>("Player").enabled);
        Assert.False(Get<PlayerLook>("Player").enabled);
        Assert.False(Get<PlayerInteractor>("Main Camera").enabled);

        var fresh = Run("wait 2.5");
        Assert.DoesNotContain("FailText", fresh);
        Assert.Contains("player (0.00, 0.00, 0.00)", fresh);
        Assert.True(Get<FpsCharacter>("Player").enabled);
    }

    [Fact]
    public void Job08_MidnightEndsTheLevel()
    {
        Run("click Start");
        // Midnight falls 90 seconds after Start: at 89.5 seconds the clock shows 23:59:59, and one
        // second later it shows 00:00:00 along with the time-out text.
        Assert.Contains("Clock: 23:59:59", Run("wait 89.5"));
        var midnight = Run("wait 1");
        Assert.Contains("Clock: 00:00:00", midnight);
        Assert.Contains("FailText: Время вышло! Хо-хо-хо!", midnight);
    }

    [Fact]
    public void Job09_CoffeeIsBrewedLiddedAndTaken()
    {
        Run("click Start", "goto Cup", "press E");
        Assert.Contains("Prompt: Поставить стакан (E)", Run("goto Machine"));
        Assert.Contains("Prompt: Начать готовить (E)", Run("press E"));
        // Starting the machine shows the brewing prompt and plays the brew sound; 3.2 seconds
        // later brewing is done, with a ding and a prompt to put on the lid.
        var brewing = RunAll("press E");
        Assert.Contains("Prompt: Кофе готовится...", brewing);
        Assert.Contains("sound CoffeeMachine: brew", brewing);
        var brewed = RunAll("wait 3.2");
        Assert.Contains("Prompt: Накройте крышкой", brewed);
        Assert.Contains("sound CoffeeMachine: ding", brewed);
        Assert.Contains("Prompt: Накрыть крышкой (E)", Run("goto Lid", "press E", "goto Machine"));
        Assert.Contains("Prompt: Забрать стакан (E)", Run("press E", "wait 0.5"));

        Run("press E");
        Assert.Equal("Cup", HorrorPickupItem.CurrentlyHeld.name);
        Assert.True(Find("CupLidded").activeSelf);
    }

    [Fact]
    public void Job10_GivenCoffeeTheNpcRoarsAndChasesAfterTheDelay()
    {
        Run(CoffeeInHand);
        Assert.Contains("Prompt: Отдать кофе (E)", Run("goto Npc"));
        var given = RunAll("press E");
        Assert.Contains("sound Npc: roar_transform", given);
        Assert.Contains("sound Npc: roar_chase", given);
        Assert.False(Find("Cup").activeSelf);

        // The hand-over hides the cup, but the chase is not running at once; it is running after
        // 5.2 seconds of backing away with S, together with the run text and chase music.
        Assert.False(Get<HorrorChaseManager>("Chase").IsChasing);
        var chase = RunAll("hold S 5.2");
        Assert.Contains("RunText: Беги!", chase);
        Assert.Contains("sound ChaseMusic: chase", chase);
        Assert.True(Get<HorrorChaseManager>("Chase").IsChasing);
    }

    [Fact]
    public void Job11_TheMonsterWalksUpAndCatchesOnAFrozenEndScreen()
    {
        Run(CoffeeGiven);
        // Three seconds of S plus a 2.2-second wait make the same 5.2 seconds after the hand-over:
        // the chase has started, the player is not yet caught, and the field of view is wider than
        // 60.
        var run = Run("hold S 3", "wait 2.2");
        Assert.Contains("RunText: Беги!", run);
        Assert.DoesNotContain("CaughtText", run);
        Assert.True(Get<Camera>("Main Camera").fieldOfView > 60f);

        // Within five more seconds the monster, now below z = -5, catches the player, and the end
        // screen freezes the game with Time.timeScale at 0.
        Assert.Contains("CaughtText: Тебя поймали!", Run("wait 5"));
        Assert.True(Find("Npc").transform.position.z < -5f);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void Job12_MusicCrossfadesToChaseAndBack()
    {
        Assert.Contains("sound CalmMusic: calm", RunAll(CoffeeInHand));
        Assert.Contains("sound ChaseMusic: chase", RunAll("goto Npc", "press E", "hold S 5.2", "wait 1"));
        Assert.False(Get<AudioSource>("CalmMusic").isPlaying);

        // Moving the player to x = -40 brings the calm music back at volume 1 within 1.2 seconds
        // and stops the chase music.
        PlayerBody.position = new Vector3(-40, 0, 0);
        Assert.Contains("sound CalmMusic: calm", RunAll("wait 1.2"));
        Assert.False(Get<AudioSource>("ChaseMusic").isPlaying);
        Assert.Equal(1f, Get<AudioSource>("CalmMusic").volume);

        HorrorMusicController.Instance.StopAllMusic();
        Assert.False(Get<AudioSource>("CalmMusic").isPlaying);
    }

    [Fact]
    public void Job13_EscapeFadesOutAndRestartsKeepingGameState()
    {
        Run(CoffeeGiven);
        var state = GameState.I;
        // After 5.5 seconds of running and 0.8 of waiting the fade is nearly opaque (alpha above
        // 0.9) and interaction is off; 0.3 seconds later the level has restarted with GameState.I
        // still the same object.
        Run("hold S 5.5", "wait 0.8");
        var fade = Get<CanvasGroup>("Fade");
        Assert.True(fade.alpha > 0.9f);
        Assert.False(Get<PlayerInteractor>("Main Camera").enabled);

        var fresh = Run("wait 0.3");
        Assert.Contains("player (0.00, 0.00, 0.00)", fresh);
        Assert.Same(state, GameState.I);
    }

    [Fact]
    public void Job14_PanelsShowAndHideWithTheChase()
    {
        Run(CoffeeGiven);
        Assert.Contains("RunText: Беги!", Run("hold S 5.2"));
        Assert.DoesNotContain("RunText", Run("hold S 0.3"));

        // Panel 1 carries CaughtText; with a 0.5-second delay it is still hidden after 0.3 seconds
        // and shows the given text after 0.6.
        Get<HorrorUIPanelController>("Panels").ShowPanelByIndexWithDelayAndText(1, 0.5f, "Свой текст");
        Assert.DoesNotContain("CaughtText", Run("wait 0.3"));
        Assert.Contains("CaughtText: Свой текст", Run("wait 0.3"));
    }

    [Fact]
    public void Job15_BoardedDoorwayStopsThePlayerUntilTheChaseOpensIt()
    {
        // Without the coffee hand-over the doorway stays boarded and holds the player between z =
        // -18.5 and -17.5.
        Assert.Contains("sprite ExitDoorway: boarded", Run("click Start", "goto Npc", "hold S 5.6", "wait 1"));
        Assert.InRange(PlayerBody.position.z, -18.5f, -17.5f);

        Session = new Session();
        Run(CoffeeGiven);
        // Once the chase begins the doorway shows the forest, and half a second more of running
        // carries the player past -18.5.
        Assert.Contains("sprite ExitDoorway: forest", Run("hold S 5.2"));
        Run("hold S 0.5");
        Assert.True(PlayerBody.position.z < -18.5f);
    }

    [Fact]
    public void Job16_LetterUnlocksTheGiftBox()
    {
        Assert.DoesNotContain("Prompt:", Run("click Start", "goto GiftBox"));
        Assert.Contains("Prompt: Взять письмо (E)", Run("goto Letter"));
        // Four seconds after the letter is taken it is hidden, LetterMerged is shown, and only
        // then does the gift box offer its prompt.
        Run("press E", "wait 4");
        Assert.False(Find("Letter").activeSelf);
        Assert.True(Find("LetterMerged").activeSelf);
        Assert.Contains("Prompt: Взять (E)", Run("goto GiftBox"));
    }

    [Fact]
    public void Job17_GiftBundleIsShownThenTakenToTheHand()
    {
        Assert.Contains("Prompt: Взять подарок (E)", Run("click Start", "goto Bundle"));
        // One second after the bundle is taken, its letter sits at the InspectPoint; two seconds
        // later the prompt is gone and the bundle hangs under HandPoint.
        Run("press E", "wait 1");
        Assert.Equal(0f, Vector3.Distance(Find("BundleLetter").transform.position, Find("InspectPoint").transform.position), 2);
        Assert.DoesNotContain("Prompt:", Run("wait 2"));
        Assert.Equal(Find("HandPoint").transform, Find("Bundle").transform.parent);
    }

    [Fact]
    public void Job18_ChimneyTakesThePlayerWithTheGiftToTheAttic()
    {
        Run("click Start");
        Run(GiftInHand);
        Assert.Contains("Prompt: Спуститься (E)", Run("goto Roof"));
        // Going down the chimney puts the player at (40, 0, -2) within three seconds, with the
        // CharacterController enabled.
        Assert.Contains("player (40.00, 0.00, -2.00)", Run("press E", "wait 3"));
        Assert.True(Get<CharacterController>("Player").enabled);
    }

    [Fact]
    public void Job19_GiftUnderTheTreeUnlocksTheDoor()
    {
        Assert.Contains("Prompt: Нужно письмо (подарок)", Run("click Start", "goto Tree"));
        Run("goto Letter", "press E", "wait 4", "goto GiftBox", "press E");
        Assert.Contains("Prompt: Положить под ёлку (E)", Run("goto Tree"));
        Assert.Contains("Prompt: Письмо под ёлкой", Run("press E", "wait 1"));
        Assert.True(GameState.I.LetterPlaced);
    }

    [Fact]
    public void Job20_ExitPlaysTheWinCutscene()
    {
        Assert.Contains("Prompt: Сначала положи письмо под ёлку", Run("click Start", "goto Door"));
        Run(LetterPlaced);
        Assert.Contains("Prompt: Выйти (E)", Run("goto Door"));

        // Leaving switches to CutsceneCam at once, hides the HUD and stops the player; by two
        // seconds the father has appeared with his line and sound and the door pivot stands at 90
        // degrees, and four seconds later the end text shows.
        Assert.Contains("camera CutsceneCam", Run("press E"));
        Assert.False(Find("HUD").activeSelf);
        Assert.False(Get<FpsCharacter>("Player").enabled);
        var line = RunAll("wait 2");
        Assert.Contains("SubText: Сынок… давай проведём этот Новый год вместе.", line);
        Assert.Contains("sound WinCutscene: father", line);
        Assert.True(Find("Father").activeSelf);
        Assert.Equal(90f, Find("DoorPivot").transform.eulerAngles.y, 1);
        Assert.Contains("EndText: Берегите свою семью. Всех с наступающим!", Run("wait 4"));
    }

    [Fact]
    public void Job21_EndScreenRestartsOrQuits()
    {
        Run(CoffeeGiven);
        // There is no Restart button before the catch; after 5.2 seconds it can be clicked, and
        // the restart puts the player at the origin and Time.timeScale back to 1.
        Assert.Equal("no button to click: Restart\n", Run("click Restart"));
        Run("wait 5.2");
        var fresh = Run("click Restart", "wait 1");
        Assert.Contains("player (0.00, 0.00, 0.00)", fresh);
        Assert.Equal(1f, Time.timeScale);

        Run(LetterPlaced);
        // Six seconds take the win cutscene to its end text (2 + 4, as in Job20), where EndExit
        // quits.
        Assert.EndsWith("quit\n", Run("goto Door", "press E", "wait 6", "click EndExit"));

        Session = new Session();
        Run(CoffeeGiven);
        // Exit on the caught screen quits as well and still returns Time.timeScale to 1 after the
        // freeze.
        Assert.EndsWith("quit\n", Run("wait 5.2", "click Exit"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void Job22_TutorialHintShowsForThreeSeconds()
    {
        Assert.Contains("Tutorial: Нажмите ПРОБЕЛ, чтобы прыгнуть", Run("click Start"));
        Assert.DoesNotContain("Tutorial:", Run("wait 3.5"));
    }

    [Fact]
    public void Job23_FpsCounterShowsTheFrameRate()
    {
        Assert.Contains("Fps: 60 FPS", Run("click Start", "wait 1"));
    }

    [Fact]
    public void Job24_ToggleObjectShowsHidesAndHidesAtStartWhenSet()
    {
        Run("click Start");
        var toggle = Get<ToggleObject>("HudToggle");
        toggle.Toggle();
        Assert.False(Find("HUD").activeSelf);
        toggle.Enable();
        Assert.True(Find("HUD").activeSelf);

        var hidden = new GameObject("Hidden");
        var own = new GameObject("OwnToggle").AddComponent<ToggleObject>();
        // Set writes the private fields _target and _disableOnStart by name on a component added
        // mid-game; the 0.1-second wait lets its start-up run and hide the target.
        Set(own, "_target", hidden);
        Set(own, "_disableOnStart", true);
        Run("wait 0.1");
        Assert.False(hidden.activeSelf);
    }
}

using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The engine's world is static: one test at a time, each from a fresh world.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game through the start's own session: the scenes it builds, its commands and its screen.
/// </summary>
public abstract class Play
{
    protected Session Session = new Session();

    protected static readonly string[] CoffeeInHand =
    {
        "click Start", "goto Cup", "press E", "goto Machine", "press E", "press E", "wait 3.2",
        "goto Lid", "press E", "goto Machine", "press E", "wait 0.5", "press E",
    };

    protected static readonly string[] CoffeeGiven = CoffeeInHand.Concat(new[] { "goto Npc", "press E" }).ToArray();

    protected static readonly string[] GiftInHand = { "goto Letter", "press E", "wait 4", "goto GiftBox", "press E" };

    protected static readonly string[] LetterPlaced = GiftInHand.Concat(new[] { "goto Tree", "press E", "wait 1" }).ToArray();

    /// <summary>Runs the commands; gives the screen after the last one.</summary>
    protected string Run(params string[] commands) => commands.Select(Session.Run).ToList().Last();

    /// <summary>Runs the commands; gives everything they printed.</summary>
    protected string RunAll(params string[] commands) => string.Concat(commands.Select(Session.Run));

    protected static GameObject Find(string name) => EngineHost.Objects.First(o => o.name == name);
    protected static T Get<T>(string name) => Find(name).GetComponent<T>();
    protected static Transform PlayerBody => Find("Player").transform;

    /// <summary>The number a screen shows for an image, e.g. "NoiseFill: 0.42".</summary>
    protected static float Value(string screen, string name) =>
        float.Parse(Regex.Matches(screen, $"^{name}: ([0-9.]+)$", RegexOptions.Multiline).Last().Groups[1].Value, CultureInfo.InvariantCulture);

    /// <summary>Sets a serialized field, as the scene or the inspector would.</summary>
    protected static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}

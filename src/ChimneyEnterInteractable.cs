/*
 * Lets the player descend a chimney and reappear at an attic spawn point. GetPrompt and Interact
 * apply the same gate: the trigger must not already be used when it is one-shot, and, if required,
 * the item in HorrorPickupItem.CurrentlyHeld must be a GiftLetterController in the InHands state.
 * A passing Interact starts a coroutine that turns off the player's look, footstep noise and
 * CharacterController. It then snaps the player to the chimney start, slides them down, teleports
 * them and restores control.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Триггер "нажми E у ЖГ, чтобы слезть в дымоход и оказаться на чердаке".
/// </summary>
public class ChimneyEnterInteractable : MonoBehaviour, IInteractable
{
    [Header("Точки")]
    [SerializeField] private Transform _chimneyStartPoint;
    [SerializeField] private Transform _atticSpawnPoint;

    [Header("Анимация входа")]
    [SerializeField] private float _snapDuration = 0.12f;
    [SerializeField] private float _enterDuration = 2f;
    [SerializeField] private float _descendDistance = 3.5f;

    [Header("Ограничения")]
    [SerializeField] private bool _requireGiftInHands = true;
    [SerializeField] private bool _onlyOnce = true;

    private bool _used;

    /// <summary>
    /// An empty string hides the prompt, so the player sees no option while either gate fails.
    /// </summary>
    public string GetPrompt()
    {
        if (_onlyOnce && _used)
            return string.Empty;

        if (_requireGiftInHands && !HasGiftInHands())
            return string.Empty;

        return "Спуститься (E)";
    }

    public void Interact(PlayerInteractor interactor)
    {
        if (interactor == null)
            return;

        if (_onlyOnce && _used)
            return;

        if (_requireGiftInHands && !HasGiftInHands())
            return;

        var player = interactor.GetComponentInParent<FpsCharacter>();
        if (player == null)
            return;

        // The coroutine runs on the interactor's component, so its lifetime is tied to the player
        // object rather than to this trigger.
        interactor.StartCoroutine(EnterChimneyRoutine(player));
    }

    private bool HasGiftInHands()
    {
        var held = HorrorPickupItem.CurrentlyHeld;
        if (held == null)
            return false;

        if (!held.TryGetComponent(out GiftLetterController letter))
            return false;

        return letter.State == GiftLetterController.GiftState.InHands && !letter.IsPlaced;
    }

    private IEnumerator EnterChimneyRoutine(FpsCharacter player)
    {
        // Set at the very start, so while _onlyOnce is on, a second press during the animation is
        // refused by the one-shot check.
        _used = true;

        // Отключить взаимодействие с триггерным объектом
        var col = GetComponent<Collider>();
        if (col) col.enabled = false;

        // Отключить управление взглядом/шагом/коллизией
        var look = player.GetComponent<PlayerLook>();
        var controller = player.GetComponent<CharacterController>();
        var noise = player.GetComponent<FootstepNoiseEmitter_FpsCharacter>();

        if (look) look.enabled = false;
        if (noise) noise.enabled = false;
        // The CharacterController is turned off so it does not move or collide the body while its
        // position is written directly every frame.
        if (controller) controller.enabled = false;

        // Быстро "подтянуть" игрока к точке входа в дымоход
        Vector3 snapFrom = player.transform.position;
        Vector3 snapTo = _chimneyStartPoint != null ? _chimneyStartPoint.position : player.transform.position;

        float t = 0f;
        while (t < 1f)
        {
            // Mathf.Max keeps the divisor at least 0.01, so with a duration of 0 and a 60 fps
            // frame of about 0.0167 s, t passes 1 in one frame; Vector3.Lerp clamps any overshoot
            // of t.
            t += Time.deltaTime / Mathf.Max(0.01f, _snapDuration);
            player.transform.position = Vector3.Lerp(snapFrom, snapTo, t);
            yield return null;
        }

        // Анимация "спуск вниз" (простая имитация)
        Vector3 startPos = player.transform.position;
        // With the defaults, the descent covers 3.5 units straight down over about 2 seconds,
        // starting from wherever the snap ended.
        Vector3 endPos = startPos + Vector3.down * _descendDistance;

        t = 0f;
        while (t < 1f)
        {
            t += Time.deltaTime / Mathf.Max(0.01f, _enterDuration);
            player.transform.position = Vector3.Lerp(startPos, endPos, t);
            yield return null;
        }

        // Телепорт на чердак
        if (_atticSpawnPoint != null)
            player.transform.position = _atticSpawnPoint.position;

        // Вернуть управление
        if (controller) controller.enabled = true;
        // The trigger's collider is restored only when the trigger is repeatable.
        if (col && !_onlyOnce) col.enabled = true;

        if (look) look.enabled = true;
        if (noise) noise.enabled = true;
    }
}

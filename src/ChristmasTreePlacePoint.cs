/*
 * Interaction point under the tree that takes the gift letter the player is holding. GetPrompt and
 * Interact run the same checks in the same order: already done, something held, the held item has
 * a GiftLetterController, and the letter allows placing. GetPrompt turns each outcome into a
 * prompt string, while Interact simply stops. On success the letter moves to the slot, and only
 * when its completion callback runs is the letter recorded in GameState, the point marked done and
 * the final sequence started.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class ChristmasTreePlacePoint : MonoBehaviour, IInteractable
{
    [Header("Слот под ёлкой (куда кладём)")]
    [SerializeField] private Transform _placeSlot;

    [Header("Тайминг")]
    [SerializeField] private float _placeMoveDuration = 0.25f;

    [Header("Финал (необязательно)")]
    [SerializeField] private GameFlow _gameFlow;

    [Header("Подсказки")]
    [SerializeField] private string _promptNeedGift = "Нужно письмо (подарок)";
    [SerializeField] private string _promptPlace = "Положить под ёлку (E)";
    [SerializeField] private string _promptDone = "Письмо под ёлкой";

    /// <summary>
    /// Set inside the placement callback rather than when Interact starts, so it stays false while
    /// the letter is still moving to the slot.
    /// </summary>
    private bool _done;

    public string GetPrompt()
    {
        if (_done) return _promptDone;

        var held = HorrorPickupItem.CurrentlyHeld;
        if (held == null) return _promptNeedGift;

        if (!held.TryGetComponent(out GiftLetterController letter))
            return _promptNeedGift;

        if (letter.IsPlaced) return _promptDone;

        // ВАЖНО: если ещё дверь не позволяет выкладывать — скажем об этом
        if (!letter.CanBePlacedUnderTree)
            return _promptNeedGift;

        return _promptPlace;
    }

    public void Interact(PlayerInteractor interactor)
    {
        if (_done) return;

        var held = HorrorPickupItem.CurrentlyHeld;
        if (held == null) return;

        if (!held.TryGetComponent(out GiftLetterController letter))
            return;

        // ВАЖНО: блокируем выкладывание, пока дверь закрыта
        if (!letter.CanBePlacedUnderTree)
            return;

        if (_placeSlot == null)
        {
            Debug.LogWarning("ChristmasTreePlacePoint: не задан _placeSlot!");
            return;
        }

        letter.PlaceUnderTree(_placeSlot, _placeMoveDuration, () =>
        {
            if (GameState.I != null) GameState.I.SetLetterPlaced();
            _done = true;
            if (_gameFlow != null) _gameFlow.StartFinalSequence();
        });
    }
}

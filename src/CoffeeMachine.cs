/*
 * Drives a cup through the machine cycle on successive player interactions. With no cup present,
 * it takes the held pickup if that pickup has an empty CoffeeCupController and hands it to
 * PutIntoMachine, which slides it into _cupSlot. The next press starts a timed brew that ends with
 * the cup in FullNoLid. The lid is fitted through another object that only changes the cup's
 * state. Once the cup is ready, a press with empty hands gives it back to the player. GetPrompt
 * walks the same branches as Interact so the text matches what a press would do, and both read the
 * shared _currentCup and _isBrewing.
 */
using UnityEngine;
using System.Collections;

[DisallowMultipleComponent]
public class CoffeeMachine : MonoBehaviour, IInteractable
{
    public string GetPrompt()
    {
        if (_currentCup == null)
        {
            return "Поставить стакан (E)";
        }

        // Either flag blocks input, because BrewRoutine sets _isBrewing and the cup's Brewing
        // state together and clears them at different moments.
        if (_isBrewing || _currentCup.State == CoffeeCupController.CupContentState.Brewing)
        {
            return "Кофе готовится...";
        }

        switch (_currentCup.State)
        {
            case CoffeeCupController.CupContentState.Empty:
                return "Начать готовить (E)";

            case CoffeeCupController.CupContentState.FullNoLid:
                return "Накройте крышкой";

            case CoffeeCupController.CupContentState.FullWithLid:
                if (_currentCup.IsReadyToTakeFromMachine)
                {
                    return "Забрать стакан (E)";
                }
                // A FullWithLid cup that is no longer in the machine falls through to an empty
                // prompt.
                break;
        }

        return string.Empty;
    }

    public void Interact(PlayerInteractor interactor)
    {
        if (_currentCup == null)
        {
            TryInsertCupFromHands();
            return;
        }

        // Пока машина варит или визуально готовит — ничего не даём делать
        if (_isBrewing || _currentCup.State == CoffeeCupController.CupContentState.Brewing)
        {
            return;
        }

        if (_currentCup.State == CoffeeCupController.CupContentState.Empty)
        {
            // StartCoroutine runs the routine up to its first yield right away, so the cup is
            // already Brewing when this returns, and a second press hits the guard above instead
            // of starting another brew.
            StartCoroutine(BrewRoutine());
            return;
        }

        // Крышка ставится не через машину, а через слот над стаканом (CupLidSlot)
        if (_currentCup.State == CoffeeCupController.CupContentState.FullNoLid)
        {
            return;
        }

        // Если кофе готов — забираем стакан
        if (_currentCup.IsReadyToTakeFromMachine)
        {
            // TakeFromMachineToHand only grabs the cup into the hand when nothing is held, so
            // requiring empty hands here keeps the cup seated rather than freed but not held.
            if (HorrorPickupItem.CurrentlyHeld != null)
            {
                // Руки заняты, сначала нужно положить предмет
                return;
            }

            _currentCup.TakeFromMachineToHand(interactor);
            // Clearing the reference means the next press with no cup goes back to insertion.
            _currentCup = null;
            return;
        }
    }

    [Header("Слот для стакана")]
    [SerializeField] private Transform _cupSlot;

    [Header("Анимации и тайминги")]
    [SerializeField] private float _insertMoveDuration = 0.2f;
    [SerializeField] private float _brewTime = 3f;

    [Header("Звук (необязательно)")]
    [SerializeField] private AudioSource _audioSource;
    [SerializeField] private AudioClip _brewClip;
    [SerializeField] private AudioClip _readyDingClip;

    private CoffeeCupController _currentCup;
    private bool _isBrewing;

    private void TryInsertCupFromHands()
    {
        var held = HorrorPickupItem.CurrentlyHeld;
        if (held == null)
            return;

        var cup = held.GetComponent<CoffeeCupController>();
        if (cup == null)
            return;

        if (!cup.CanInsertIntoMachine)
            return;

        // The reference is stored before the slide runs, and no completion callback is passed, so
        // the machine counts as occupied from this call on.
        _currentCup = cup;

        _currentCup.PutIntoMachine(_cupSlot, _insertMoveDuration, null);
    }

    private IEnumerator BrewRoutine()
    {
        if (_currentCup == null)
            yield break;

        _isBrewing = true;
        _currentCup.StartBrewing();

        if (_audioSource != null && _brewClip != null)
        {
            _audioSource.clip = _brewClip;
            _audioSource.loop = true;
            _audioSource.Play();
        }

        // The state stays Brewing for _brewTime seconds (3 by default).
        yield return new WaitForSeconds(_brewTime);

        // Кофе готов, но крышки ещё нет
        _currentCup.MarkFullNoLid();

        if (_audioSource != null)
        {
            _audioSource.loop = false;
            _audioSource.Stop();
            if (_readyDingClip != null)
            {
                _audioSource.PlayOneShot(_readyDingClip);
            }
        }

        _isBrewing = false;
    }


}

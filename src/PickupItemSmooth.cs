/*
 * Makes an item fly into the player's HandPoint and then ride along as its child, tracked through
 * its own static CurrentlyHeld, which is separate from HorrorPickupItem.CurrentlyHeld. Interact
 * switches between Pickup and Drop and refuses while another PickupItemSmooth is held. Pickup
 * makes the body kinematic and the collider a trigger, starts the easing coroutine and fires
 * OnPickupStart. The coroutine parents the item to the hand at the end and fires OnPickupFinish.
 * Drop stops any running move, unparents, restores physics, applies a fixed impulse and fires
 * OnDrop.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Collider))]
public class PickupItemSmooth : MonoBehaviour, IInteractable
{
    [Header("Подсказки")]
    [SerializeField] private string _promptWhenFree = "Взять (E)";
    [SerializeField] private string _promptWhenHeld = "Отпустить (E)";

    [Header("Движение к руке")]
    [Tooltip("Сколько секунд летит в руку.")]
    [SerializeField] private float _moveDuration = 0.25f;

    [Tooltip("Кривая плавности движения к руке.")]
    [SerializeField] private AnimationCurve _moveCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    [Tooltip("Поворачивать ли предмет в ту же ориентацию, что и HandPoint.")]
    [SerializeField] private bool _alignRotationToHand = true;

    [Header("События")]
    public UnityEngine.Events.UnityEvent OnPickupStart;
    public UnityEngine.Events.UnityEvent OnPickupFinish;
    public UnityEngine.Events.UnityEvent OnDrop;

    private Rigidbody _rb;
    private Collider _col;

    private Coroutine _moveRoutine;

    /// <summary>
    /// Shared by every instance, so at most one PickupItemSmooth counts as held at a time.
    /// </summary>
    public static PickupItemSmooth CurrentlyHeld;

    private void Awake()
    {
        _rb = GetComponent<Rigidbody>();
        _col = GetComponent<Collider>();
    }

    public string GetPrompt()
    {
        if (CurrentlyHeld == this)
        {
            return _promptWhenHeld;
        }

        if (CurrentlyHeld != null)
        {
            // кто-то уже держит
            return string.Empty;
        }

        return _promptWhenFree;
    }

    public void Interact(PlayerInteractor interactor)
    {
        if (CurrentlyHeld == this)
        {
            Drop(interactor);
            return;
        }

        if (CurrentlyHeld != null)
        {
            // занято другими
            return;
        }

        Pickup(interactor);
    }

    private void Pickup(PlayerInteractor interactor)
    {
        var hand = interactor.HandPoint;
        if (hand == null)
        {
            Debug.LogWarning("PickupItemSmooth: у PlayerInteractor не назначен HandPoint.");
            return;
        }

        // Set before the flight starts, so a second press during the flight goes to Drop.
        CurrentlyHeld = this;

        _rb.isKinematic = true;
        _col.isTrigger = true;

        if (_moveRoutine != null)
        {
            // Stops a previous flight so two routines never move the item at once.
            StopCoroutine(_moveRoutine);
        }

        _moveRoutine = StartCoroutine(MoveToHandRoutine(hand));

        OnPickupStart?.Invoke();
    }

    private void Drop(PlayerInteractor interactor)
    {
        if (CurrentlyHeld == this)
        {
            CurrentlyHeld = null;
        }

        if (_moveRoutine != null)
        {
            StopCoroutine(_moveRoutine);
            _moveRoutine = null;
        }

        // Pickup leaves the item a child of the hand; an item dropped mid-flight was never
        // parented, and this is then harmless.
        transform.SetParent(null);

        _rb.isKinematic = false;
        _col.isTrigger = false;

        var cam = interactor.CameraTransform;
        var forward = cam != null ? cam.forward : transform.forward;
        // An impulse changes velocity by force over mass: with mass 1 and a level camera, that
        // gives about 2 m/s forward and 1 m/s up.
        _rb.AddForce(forward * 2f + Vector3.up * 1f, ForceMode.Impulse);

        OnDrop?.Invoke();
    }

    private IEnumerator MoveToHandRoutine(Transform hand)
    {
        var startPos = transform.position;
        var startRot = transform.rotation;

        // The target is sampled once, so if the hand moves during the flight, the final snap below
        // jumps to wherever the hand is by then.
        var targetPos = hand.position;
        var targetRot = hand.rotation;

        float time = 0f;
        while (time < _moveDuration)
        {
            float t = time / _moveDuration;
            float eased = _moveCurve != null ? _moveCurve.Evaluate(t) : t;

            transform.position = Vector3.Lerp(startPos, targetPos, eased);

            if (_alignRotationToHand)
            {
                transform.rotation = Quaternion.Slerp(startRot, targetRot, eased);
            }

            time += Time.deltaTime;
            yield return null;
        }

        transform.position = hand.position;

        if (_alignRotationToHand)
        {
            transform.rotation = hand.rotation;
        }

        // SetParent keeps world pose by default, so the snapped pose is kept and the item then
        // follows the hand.
        transform.SetParent(hand);
        _moveRoutine = null;

        OnPickupFinish?.Invoke();
    }
}

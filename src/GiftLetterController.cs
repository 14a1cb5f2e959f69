using System.Collections;
using UnityEngine;

/// <summary>
/// Tracks a letter through three states: in the world, in hand and under the tree. The placed state
/// is final.
/// </summary>
[DisallowMultipleComponent]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Collider))]
public class GiftLetterController : MonoBehaviour
{
    public enum GiftState
    {
        InWorld,      // письмо лежит в мире
        InHands,      // игрок несёт (после Look&Take)
        PlacedUnderTree // уже под ёлкой в слоте
    }

    [Header("Начальное состояние")]
    [SerializeField] private GiftState _state = GiftState.InWorld;

    [Header("Визуалы (дочки этого объекта)")]
    [SerializeField] private GameObject _worldVisual;     // обычный вид письма в мире
    [SerializeField] private GameObject _placedVisual;    // оформленный/под ёлкой

    [Header("Ссылки на компоненты")]
    [SerializeField] private HorrorPickupItem _pickupItem;
    [SerializeField] private Rigidbody _rb;
    [SerializeField] private Collider _col;

    /// <summary>
    /// The placed visual is shown only in the final state; the world visual is shown in both other
    /// states.
    /// </summary>
    public GiftState State => _state;

    /// <summary>
    /// Письмо уже физически размещено под ёлкой и больше НЕ считается "в руках".
    /// </summary>
    public bool IsPlaced => _state == GiftState.PlacedUnderTree;

    /// <summary>
    /// Можно ли подложить эту версию письма под ёлку (только если игрок его держит).
    /// </summary>
    public bool CanBePlacedUnderTree => _state == GiftState.InHands && !IsPlaced;

    private void Awake()
    {
        if (_rb == null) _rb = GetComponent<Rigidbody>();
        if (_col == null) _col = GetComponent<Collider>();
        if (_pickupItem == null) _pickupItem = GetComponent<HorrorPickupItem>();
    }

    private void Start()
    {
        RefreshVisuals();
    }

    private void RefreshVisuals()
    {
        // Показываем обычный вид только в мире или в руках, когда он ещё не размещён
        if (_worldVisual != null)
        {
            _worldVisual.SetActive(_state == GiftState.InWorld || _state == GiftState.InHands);
        }

        if (_placedVisual != null)
        {
            _placedVisual.SetActive(_state == GiftState.PlacedUnderTree);
        }
    }

    /// <summary>
    /// Вызывается из Look&amp;Take, когда игрок подносит письмо близко.
    /// </summary>
    public void MarkInHands()
    {
        // Placement is final, so a late MarkInHands call cannot pull the letter back out from
        // under the tree.
        if (_state == GiftState.PlacedUnderTree)
            return;

        _state = GiftState.InHands;
        RefreshVisuals();
    }

    /// <summary>
    /// Перемещает письмо под ёлочку и окончательно отключает.
    /// onPlaced — колбэк, вызываемый после размещения.
    /// </summary>
    public void PlaceUnderTree(Transform slot, float moveDuration, System.Action onPlaced = null)
    {
        // Only a letter the player is holding can be placed; a second call after placement does
        // nothing.
        if (!CanBePlacedUnderTree)
            return;

        // Если сейчас игрок держит именно это письмо — отпускаем.
        if (HorrorPickupItem.CurrentlyHeld == _pickupItem)
            HorrorPickupItem.CurrentlyHeld = null;

        // Отключаем взаимодействие
        if (_pickupItem != null)
            _pickupItem.enabled = false;

        // "Замораживаем" физику, чтобы не криво упало
        if (!_rb.isKinematic)
        {
            // Velocities are cleared only while the body is still non-kinematic.
            _rb.velocity = Vector3.zero;
            _rb.angularVelocity = Vector3.zero;
        }

        _rb.isKinematic = true;
        _rb.useGravity = false;

        _col.enabled = false;

        // На всякий случай останавливаем старые корутины
        StopAllCoroutines();

        // The state becomes PlacedUnderTree only when the move finishes, so during the flight
        // CanBePlacedUnderTree stays true.
        StartCoroutine(MoveToSlotRoutine(slot, moveDuration, () =>
        {
            // Письмо теперь полностью в мире, под ёлкой
            _state = GiftState.PlacedUnderTree;
            RefreshVisuals();

            // Сообщаем наружу: "вот, это письмо уже под ёлкой"
            onPlaced?.Invoke();
        }));
    }

    private IEnumerator MoveToSlotRoutine(Transform slot, float moveDuration, System.Action onDone)
    {
        // Отцепляем от руки/камеры
        transform.SetParent(null, true);

        Vector3 startPos = transform.position;
        Quaternion startRot = transform.rotation;

        // The slot pose is read once at the start; if the slot moves during the flight, the letter
        // catches up in the final snap.
        Vector3 targetPos = slot.position;
        Quaternion targetRot = slot.rotation;

        float time = 0f;
        // A move duration of zero or less skips the loop and snaps the letter to the slot.
        while (time < moveDuration)
        {
            float t = time / moveDuration;
            transform.position = Vector3.Lerp(startPos, targetPos, t);
            transform.rotation = Quaternion.Slerp(startRot, targetRot, t);

            time += Time.deltaTime;
            yield return null;
        }

        transform.position = targetPos;
        transform.rotation = targetRot;

        // Жёстко цепляем к слоту, чтобы не уехало
        transform.SetParent(slot, true);

        onDone?.Invoke();
    }
}

using UnityEngine;
using System.Collections;

/// <summary>
/// Holds the cup's content state and its moves into and out of the machine; the machine and lid
/// slot drive the state changes.
/// </summary>
[DisallowMultipleComponent]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Collider))]
public class CoffeeCupController : MonoBehaviour
{
    public enum CupContentState
    {
        Empty,
        Brewing,
        FullNoLid,
        FullWithLid
    }

    [Header("Начальное состояние содержимого")]
    [SerializeField] private CupContentState _state = CupContentState.Empty;

    [Header("Визуалы стакана (дочки этого объекта)")]
    [SerializeField] private GameObject _emptyVisual;
    [SerializeField] private GameObject _fullVisual;
    [SerializeField] private GameObject _fullWithLidVisual;

    [Header("Ссылки на компоненты")]
    [SerializeField] private HorrorPickupItem _pickupItem;
    [SerializeField] private Rigidbody _rb;
    [SerializeField] private Collider _col;

    public CupContentState State => _state;
    public bool IsInMachine { get; private set; }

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
        if (_emptyVisual != null)
        {
            // Brewing still shows the empty model; the full model appears only on MarkFullNoLid.
            _emptyVisual.SetActive(_state == CupContentState.Empty || _state == CupContentState.Brewing);
        }

        if (_fullVisual != null)
        {
            _fullVisual.SetActive(_state == CupContentState.FullNoLid);
        }

        if (_fullWithLidVisual != null)
        {
            _fullWithLidVisual.SetActive(_state == CupContentState.FullWithLid);
        }
    }

    // --- Операции, которые будут дергать автомат ---

    public bool CanInsertIntoMachine => !IsInMachine && _state == CupContentState.Empty;

    ///<summary>
    /// Ставит стакан в слот машины: кладёт физику, плавно двигает в слот, подвешивает под него.
    /// </summary>
    public void PutIntoMachine(Transform slot, float moveDuration, System.Action onInserted = null)
    {
        if (IsInMachine)
        {
            return;
        }

        // Не даём брать его из рук дальше, пока он в машине
        if (HorrorPickupItem.CurrentlyHeld == _pickupItem)
        {
            HorrorPickupItem.CurrentlyHeld = null;
        }

        if (_pickupItem != null)
        {
            // A disabled component gets no LateUpdate, so it stops pulling the cup to the hand
            // while the slot coroutine moves it.
            _pickupItem.enabled = false;
        }

        IsInMachine = true;

        if (!_rb.isKinematic)
        {
            _rb.velocity = Vector3.zero;
            _rb.angularVelocity = Vector3.zero;
        }
        _rb.isKinematic = true;
        _rb.useGravity = false;
        // With the collider off, raycasts reach the machine and the lid slot rather than the cup.
        _col.enabled = false;

        StopAllCoroutines();
        StartCoroutine(MoveToSlotRoutine(slot, moveDuration, onInserted));
    }

    private IEnumerator MoveToSlotRoutine(Transform slot, float moveDuration, System.Action onInserted)
    {
        Vector3 startPos = transform.position;
        Quaternion startRot = transform.rotation;

        Vector3 targetPos = slot.position;
        Quaternion targetRot = slot.rotation;

        float time = 0f;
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
        // Parenting happens only after the move ends; onInserted fires after that, so callbacks
        // see the cup already attached to the slot.
        transform.SetParent(slot, true);
        onInserted?.Invoke();
    }

    /// <summary>
    /// Автомат начал варку.
    /// </summary>
    public void StartBrewing()
    {
        _state = CupContentState.Brewing;
        RefreshVisuals();
    }

    /// <summary>
    /// Нагрев закончен, но крышка пока не на месте.
    /// </summary>
    public void MarkFullNoLid()
    {
        _state = CupContentState.FullNoLid;
        RefreshVisuals();
    }

    /// <summary>
    /// Крышка встала на место.
    /// </summary>
    public void MarkFullWithLid()
    {
        _state = CupContentState.FullWithLid;
        RefreshVisuals();
    }

    // --- Логика взаимодействия ---

    /// Стакан можно забрать только из машины и готовый (с крышкой)
    public bool IsReadyToTakeFromMachine => IsInMachine && _state == CupContentState.FullWithLid;

    /// Берём готовый стакан из машины в руку (через обычный HorrorPickupItem)
    public void TakeFromMachineToHand(PlayerInteractor interactor)
    {
        if (!IsReadyToTakeFromMachine)
            return;

        // Cleared first so the guard above rejects a second call on the same cup.
        IsInMachine = false;

        // Отрываем от слота машины
        transform.SetParent(null, true);

        // Возвращаем коллайдер, чтобы подбирался
        _col.enabled = true;
        _col.isTrigger = false;

        // Снимаем кинематику, чтобы дальше обычный HorrorPickupItem мог перенести его в руку.
        _rb.isKinematic = false;
        _rb.useGravity = true;

        if (_pickupItem != null)
        {
            _pickupItem.enabled = true;

            // Сразу делаем его "держимым" у этого игрока
            if (HorrorPickupItem.CurrentlyHeld == null)
            {
                // Interact goes through the normal pickup path, which makes the body kinematic
                // again and the collider a trigger.
                _pickupItem.Interact(interactor);
            }
        }
    }
}

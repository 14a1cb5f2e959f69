using UnityEngine;
using System.Collections;


/// <summary>
/// One instance at a time may be held, tracked in the static CurrentlyHeld; while held it ignores
/// physics, sits on no parent and is placed every LateUpdate in front of the camera.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(BoxCollider))]
public class HorrorPickupItem : MonoBehaviour, IInteractable
{
    [Header("Подсказки")]
    [SerializeField] private string _promptPick = "Взять (E)";
    [SerializeField] private string _promptDrop = "Отпустить (E)";

    [Header("Положение в руке (локально от HandPoint)")]
    [SerializeField] private Vector3 _localPosInHand = new Vector3(0f, -0.1f, 0.5f); // чуть ниже центра экрана, немного вперёд
    [SerializeField] private Vector3 _localEulerInHand = Vector3.zero;               // ориентация относительно камеры

    [Header("Анимация подлёта при подборе")]
    [SerializeField] private float _pickupDuration = 0.15f; // очень быстро, почти мгновенно

    [Header("Стены (чтобы не проходить сквозь них)")]
    [SerializeField] private float _wallOffset = 0.02f;     // небольшое смещение от стены по нормали
    [SerializeField] private LayerMask _environmentMask = ~0; // слои, в которых могут быть стены

    [Header("Бросок при отпускании")]
    [SerializeField] private float _throwForce = 2.5f;
    [SerializeField] private float _upForce = 0.4f;

    [Header("Стелс-опции")]
    [Tooltip("Если включено — при отпускании предмет НЕ бросается, а просто падает (тише).")]
    [SerializeField] private bool _noThrowOnDrop;

    /// <summary>
    /// Shared across every pickup item; other scripts clear it directly when they take an item
    /// away, so never assume Drop ran to null it.
    /// </summary>
    public static HorrorPickupItem CurrentlyHeld;

    private Rigidbody _rb;
    private Collider _col;
    private BoxCollider _boxCol;
    private PlayerInteractor _holder;
    private bool _isHeld;
    private bool _isInPickupAnim;

    private void Awake()
    {
        _rb = GetComponent<Rigidbody>();
        // _col and _boxCol may be the same component; _col is used for trigger toggling, _boxCol
        // only for the wall box cast.
        _col = GetComponent<Collider>();
        _boxCol = GetComponent<BoxCollider>();

        if (_boxCol == null)
        {
            Debug.LogError("HorrorPickupItem: нужен BoxCollider на объекте!");
        }

        _rb.interpolation = RigidbodyInterpolation.Interpolate;
        _rb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
    }

    private void LateUpdate()
    {
        // LateUpdate runs after camera movement in Update, so the held item follows the camera's
        // final pose for the frame instead of lagging one frame behind. Another script may have
        // cleared CurrentlyHeld to take the item away; then it is no longer held.
        if (!_isHeld || _holder == null || CurrentlyHeld != this) return;

        UpdateHeldPosition();
    }

    public string GetPrompt()
    {
        if (CurrentlyHeld == this)
        {
            return _promptDrop;
        }

        if (CurrentlyHeld != null)
        {
            // An empty prompt while another item is held hides the pickup hint, matching Interact
            // which ignores the press in that case.
            return string.Empty;
        }

        return _promptPick;
    }

    public void Interact(PlayerInteractor interactor)
    {
        if (interactor == null) return;

        if (CurrentlyHeld == this)
        {
            Drop(interactor);
            return;
        }

        if (CurrentlyHeld != null)
        {
            return; // кто-то уже держит другой предмет
        }

        Pickup(interactor);
    }

    private void Pickup(PlayerInteractor interactor)
    {
        if (interactor.HandPoint == null)
        {
            Debug.LogWarning("HorrorPickupItem: у PlayerInteractor не задан HandPoint.");
            return;
        }

        _holder = interactor;
        CurrentlyHeld = this;
        _isHeld = true;
        _isInPickupAnim = true;

        // A held item gets MarkInHands on its GiftLetterController, if it has one, before any
        // motion starts.
        if (TryGetComponent<GiftLetterController>(out var letter))
        {
            letter.MarkInHands();
        }

        // Делаем предмет НЕ дочерним, чтобы он не следовал за скелетом анимации
        transform.SetParent(null);

        // Анимация подлёта работает в мировых координатах
        if (!_rb.isKinematic)
        {
            // Velocities are cleared only while still dynamic, because setting velocity on a
            // kinematic body is not supported and logs a warning.
            _rb.velocity = Vector3.zero;
            _rb.angularVelocity = Vector3.zero;
        }
        _rb.isKinematic = true;
        _rb.useGravity = false;
        // A trigger collider stops the held item from pushing the player or props while it is
        // moved by transform.
        _col.isTrigger = true;

        // Stops a flight still running from an earlier pickup so two coroutines never write the
        // transform at once.
        StopAllCoroutines();
        StartCoroutine(PickupAnimation());
    }

    private IEnumerator PickupAnimation()
    {
        Transform hand = _holder.HandPoint;
        Transform cam = _holder.CameraTransform;

        Vector3 startPos = transform.position;
        Quaternion startRot = transform.rotation;

        // The target is sampled once at the start; if the camera turns during the flight the item
        // snaps to the live position when UpdateHeldPosition takes over.
        Vector3 targetPosWorld = hand.TransformPoint(_localPosInHand);
        Quaternion targetRotWorld = cam.rotation * Quaternion.Euler(_localEulerInHand);

        float time = 0f;
        while (time < _pickupDuration)
        {
            // With _pickupDuration at zero or below the loop never runs and the item snaps
            // straight to the target.
            float t = time / _pickupDuration;

            transform.position = Vector3.Lerp(startPos, targetPosWorld, t);
            transform.rotation = Quaternion.Slerp(startRot, targetRotWorld, t);

            time += Time.deltaTime;
            yield return null;
        }

        transform.position = targetPosWorld;
        transform.rotation = targetRotWorld;

        _isInPickupAnim = false;
    }

    private void Drop(PlayerInteractor interactor)
    {
        _isHeld = false;
        _holder = null;
        // Clearing the flag here as well lets the item leave the hand cleanly even mid-flight,
        // since StopAllCoroutines below keeps PickupAnimation from resetting it.
        _isInPickupAnim = false;

        if (CurrentlyHeld == this)
        {
            CurrentlyHeld = null;
        }

        StopAllCoroutines();

        transform.SetParent(null);

        _col.isTrigger = false;
        _rb.isKinematic = false;
        _rb.useGravity = true;

        if (_noThrowOnDrop)
        {
            return;
        }

        Transform cam = interactor.CameraTransform;
        Vector3 forward = (cam != null) ? cam.forward : transform.forward;
        Vector3 throwDir = forward.normalized;

        // Impulse adds a velocity change of force over mass; with defaults 2.5 forward and 0.4 up
        // on a 1 kg body that is about 2.5 m/s forward and 0.4 m/s up.
        _rb.AddForce(throwDir * _throwForce + Vector3.up * _upForce, ForceMode.Impulse);
    }

    private void UpdateHeldPosition()
    {
        // The pickup coroutine owns the transform until it finishes; writing here too would fight
        // it.
        if (_isInPickupAnim) return;

        Transform hand = _holder.HandPoint;
        Transform cam = _holder.CameraTransform;
        if (hand == null || cam == null) return;

        // Базовая (идеальная) позиция предмета — из точки в руке
        Vector3 idealWorldPos = hand.TransformPoint(_localPosInHand);

        // Проверяем, не упирается ли предмет в стену между камерой и его идеальной позицией.
        // Если упирается — укорачиваем путь до упирания, чтобы предмет не проходил сквозь стену.

        Vector3 camPos = cam.position;
        Vector3 toIdeal = idealWorldPos - camPos;
        float fullDist = toIdeal.magnitude;

        if (fullDist > 0.001f && _boxCol != null)
        {
            Vector3 dir = toIdeal / fullDist;
            float castDist = fullDist;

            // Полу-размеры нашего бокса с учётом масштаба объекта
            Vector3 halfExtents = Vector3.Scale(_boxCol.size * 0.5f, transform.lossyScale);

            Quaternion boxRot = cam.rotation * Quaternion.Euler(_localEulerInHand);

            // The box is swept from the camera, not from the item, so a wall between the eye and
            // the hand point pulls the item back toward the camera.
            if (Physics.BoxCast(
                camPos,
                halfExtents,
                dir,
                out RaycastHit hit,
                boxRot,
                fullDist,
                _environmentMask,
                QueryTriggerInteraction.Ignore))
            {
                // The 0.05 minimum keeps the item from collapsing into the camera when a wall is
                // right in front; hit at 0.3 with offset 0.02 places it at 0.28.
                castDist = Mathf.Max(0.05f, hit.distance - _wallOffset); // не даём уходить вглубь стены
            }

            Vector3 finalPos = camPos + dir * castDist;
            transform.position = finalPos;
        }
        else
        {
            // Фоллбек на случай, если нет бокса или предмет слишком близко к камере
            transform.position = idealWorldPos;
        }

        // Плавно поворачиваем предмет вслед за камерой
        Quaternion desiredRotation = cam.rotation * Quaternion.Euler(_localEulerInHand);
        float followSpeed = 12f;
        // Frame-rate independent smoothing: at 60 fps t is about 0.18, at 30 fps about 0.33, so
        // the rotation converges equally fast in real time.
        float t = 1f - Mathf.Exp(-followSpeed * Time.deltaTime);
        transform.rotation = Quaternion.Slerp(transform.rotation, desiredRotation, t);
    }
}

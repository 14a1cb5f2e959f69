/*
 * Puts a held lid (any held pickup whose object has CoffeeLidMarker) onto the full cup in the
 * machine and advances that cup to FullWithLid. Update turns the slot's collider on only while the
 * linked cup sits in the machine in FullNoLid, so the slot can be aimed at only during that stage.
 * Interact takes the lid out of the player's hands and freezes its physics. A coroutine then
 * slides it onto _lidAttachPoint, parents it to the cup, hides it and calls MarkFullWithLid, whose
 * lidded visual takes its place.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Слот, куда нужно воткнуть крышку на полном стакане в машине.
/// Ставится на отдельную обёртку над стаканом (например, дочернюю пустышку),
/// чтобы не мешать HorrorPickupItem на самом стакане.
/// </summary>
[DisallowMultipleComponent]
public class CupLidSlot : MonoBehaviour, IInteractable
{
    [Header("Связанные объекты")]
    [SerializeField] private CoffeeCupController _cup;
    /// <summary>
    /// Required: AttachLidRoutine reads its pose without a null check.
    /// </summary>
    [SerializeField] private Transform _lidAttachPoint; // место крепления крышки на стакане

    [Header("Анимация крышки")]
    [SerializeField] private float _attachDuration = 0.15f;

    private Collider _col;

    private void Awake()
    {
        // If there is no Collider, _col stays null and Update skips the toggling.
        _col = GetComponent<Collider>();
    }

    /// <summary>
    /// Runs every frame, so the collider follows the cup's state with at most a frame of lag.
    /// </summary>
    private void Update()
    {
        // Слот "жив" только когда в машине стоит стакан, которому нужна крышка
        bool cupNeedsLid =
            _cup != null &&
            _cup.IsInMachine &&
            _cup.State == CoffeeCupController.CupContentState.FullNoLid;

        if (_col != null)
        {
            _col.enabled = cupNeedsLid;
        }
    }

    public string GetPrompt()
    {
        if (_cup == null)
            return string.Empty;

        // The prompt repeats the checks that Interact makes, so it appears only when a press would
        // act.
        if (_cup.State != CoffeeCupController.CupContentState.FullNoLid)
            return string.Empty;

        var held = HorrorPickupItem.CurrentlyHeld;
        if (held == null)
            return string.Empty;

        var lidMarker = held.GetComponent<CoffeeLidMarker>();
        if (lidMarker == null)
            return string.Empty;

        return "Накрыть крышкой (E)";
    }

    public void Interact(PlayerInteractor interactor)
    {
        if (_cup == null)
            return;

        if (_cup.State != CoffeeCupController.CupContentState.FullNoLid)
            return;

        var held = HorrorPickupItem.CurrentlyHeld;
        if (held == null)
            return;

        var lidMarker = held.GetComponent<CoffeeLidMarker>();
        if (lidMarker == null)
            return;

        // Крышка больше не обычный HorrorPickupItem:
        // отключаем обычный подбор/перетаскивание у крышки
        HorrorPickupItem.CurrentlyHeld = null;

        var pickup = held.GetComponent<HorrorPickupItem>();
        if (pickup != null)
        {
            pickup.enabled = false;
        }

        var rb = held.GetComponent<Rigidbody>();
        var col = held.GetComponent<Collider>();

        if (rb != null)
        {
            if (!rb.isKinematic)
            {
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
            }
            rb.isKinematic = true;
            rb.useGravity = false;
        }

        if (col != null)
        {
            // As a trigger, the lid passes into the cup during the slide instead of colliding with
            // it.
            col.isTrigger = true;
        }

        StartCoroutine(AttachLidRoutine(held.transform));
    }

    private IEnumerator AttachLidRoutine(Transform lidTransform)
    {
        Vector3 startPos = lidTransform.position;
        Quaternion startRot = lidTransform.rotation;

        Vector3 targetPos = _lidAttachPoint.position;
        Quaternion targetRot = _lidAttachPoint.rotation;

        float time = 0f;
        while (time < _attachDuration)
        {
            // With the default 0.15 s at about 60 fps (deltaTime ≈ 0.0167), the loop runs about 9
            // frames with t stepping from 0 toward 1, and the snap after the loop lands it
            // exactly. A duration of 0 or less skips the loop and snaps at once.
            float t = time / _attachDuration;
            lidTransform.position = Vector3.Lerp(startPos, targetPos, t);
            lidTransform.rotation = Quaternion.Slerp(startRot, targetRot, t);
            time += Time.deltaTime;
            yield return null;
        }

        lidTransform.position = targetPos;
        lidTransform.rotation = targetRot;
        // worldPositionStays is true, so the lid keeps the pose it just reached under the cup.
        lidTransform.SetParent(_cup.transform, true);

        // Скрываем крышку, стакан сам покажет вид с крышкой
        lidTransform.gameObject.SetActive(false);

        _cup.MarkFullWithLid();
    }
}

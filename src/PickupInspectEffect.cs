/*
 * Plays a single inspect animation for an object. TryPlayOnce checks that it has not played and
 * that the inspect point, interactor and hand point exist, then runs the routine on the
 * interactor. The routine disables the interactor and the object's collider and moves the object
 * to the inspect point, tilted by _inspectEuler. After a hold, it moves the object near the hand,
 * facing the camera's direction, re-enables both and calls onDone.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// При нажатии E (Pick Up) объект:
/// 1) быстро подается к камере
/// 2) пауза
/// 3) возвращается обратно в руку (HandPoint)
/// Только один раз.
/// </summary>
[DisallowMultipleComponent]
public class PickupInspectEffect : MonoBehaviour
{
    [Header("Inspect target (дочка камеры игрока)")]
    [SerializeField] private Transform _inspectPoint;

    [Header("Timings")]
    [SerializeField] private float _toInspectDuration = 0.25f;
    [SerializeField] private float _holdDuration = 1.5f;
    [SerializeField] private float _backToHandDuration = 0.2f;

    [Header("Optional: rotate letter a bit while inspecting")]
    [SerializeField] private Vector3 _inspectEuler = new Vector3(10f, 0f, 0f);

    private bool _playedOnce;

    public bool TryPlayOnce(PlayerInteractor interactor, Transform handPoint, System.Action onDone)
    {
        if (_playedOnce) return false;
        if (_inspectPoint == null || interactor == null || handPoint == null) return false;

        _playedOnce = true;
        interactor.StartCoroutine(Routine(interactor, handPoint, onDone));
        // True means the routine was started and onDone is called at its end; false means nothing
        // ran.
        return true;
    }

    private IEnumerator Routine(PlayerInteractor interactor, Transform handPoint, System.Action onDone)
    {
        // блокируем игрока на время "показа"
        interactor.enabled = false;

        // отключаем коллайдер письма, чтобы не мешало
        var col = GetComponent<Collider>();
        if (col) col.enabled = false;

        // к камере
        yield return Move(transform, _inspectPoint.position, _inspectPoint.rotation * Quaternion.Euler(_inspectEuler), _toInspectDuration);

        // пауза
        yield return new WaitForSeconds(_holdDuration);

        // прямо к вам: между HandPoint и камерой + чуть смотреть по вашей камере
        Vector3 targetPos = handPoint.TransformPoint(new Vector3(0f, -0.10f, 0.50f));
        // Both targets are computed after the hold, so they follow where the hand point and camera
        // are at that moment; the position is 0.5 units forward and 0.1 down in the hand point's
        // local space.
        Quaternion targetRot = interactor.CameraTransform.rotation;

        yield return Move(transform, targetPos, targetRot, _backToHandDuration);

        if (col) col.enabled = true;
        interactor.enabled = true;

        onDone?.Invoke();
    }

    private IEnumerator Move(Transform tr, Vector3 pos, Quaternion rot, float duration)
    {
        Vector3 p0 = tr.position;
        Quaternion r0 = tr.rotation;

        float t = 0f;
        while (t < duration)
        {
            float p = duration <= 0.0001f ? 1f : (t / duration);
            tr.position = Vector3.Lerp(p0, pos, p);
            tr.rotation = Quaternion.Slerp(r0, rot, p);
            t += Time.deltaTime;
            yield return null;
        }

        tr.position = pos;
        tr.rotation = rot;
    }
}

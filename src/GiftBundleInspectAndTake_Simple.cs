/*
 * Runs a one-time take sequence for a gift box and its letter. Interact checks the required
 * transforms, fills the hand point from the interactor if it is unset, and starts Routine. Routine
 * disables the interactor, flies the letter to the inspect point, holds it there and returns it.
 * It then makes the bundle kinematic and collider-free, glides it to the hand point and parents it
 * there with a fixed offset.
 */
using System.Collections;
using UnityEngine;

[DisallowMultipleComponent]
public class GiftBundleInspectAndTake_Simple : MonoBehaviour, IInteractable
{
    [Header("Prompt")]
    [SerializeField] private string _prompt = "Взять подарок (E)";

    [Header("Parts")]
    [SerializeField] private Transform _giftBox;
    [SerializeField] private Transform _letter;

    [Header("Points")]
    [SerializeField] private Transform _inspectPoint; // цель перед камерой
    [SerializeField] private Transform _handPoint;    // точка в руках

    [Header("Timings")]
    [SerializeField] private float _zoomDuration = 0.35f;      // в инспект
    [SerializeField] private float _inspectHold = 1.6f;        // пауза
    [SerializeField] private float _toHandDuration = 0.35f;    // возврат

    [Header("Optional")]
    [SerializeField] private AudioSource _audio;
    [SerializeField] private AudioClip _paperClip;

    private bool _taken;
    private bool _busy;

    public string GetPrompt()
    {
        if (_taken || _busy) return string.Empty;
        return _prompt;
    }

    public void Interact(PlayerInteractor interactor)
    {
        // A failed reference check below returns before any flag is set, so the interaction can be
        // tried again once the references exist.
        if (_taken || _busy) return;
        if (interactor == null) return;

        // Автонайт HandPoint, если не назначен
        if (_handPoint == null && interactor.HandPoint != null)
            _handPoint = interactor.HandPoint;

        if (_inspectPoint == null)
        {
            Debug.LogWarning("GiftBundle: не назначен InspectPoint (точка перед камерой).");
            return;
        }

        if (_handPoint == null)
        {
            Debug.LogWarning("GiftBundle: не назначен HandPoint.");
            return;
        }

        if (_letter == null || _giftBox == null)
        {
            Debug.LogWarning("GiftBundle: не назначены _letter или _giftBox.");
            return;
        }

        StartCoroutine(Routine(interactor));
    }

    private IEnumerator Routine(PlayerInteractor interactor)
    {
        _busy = true;
        // _taken is never cleared, so the sequence plays at most once; _busy is cleared at the
        // end.
        _taken = true;

        // Блокируем игрока на время кат-сцены
        interactor.enabled = false;

        // 1) Письмо подаём на InspectPoint
        Vector3 letterStartPos = _letter.position;
        // The letter's pose is captured before the box moves, so returning it to this world pose
        // puts it back where it started.
        Quaternion letterStartRot = _letter.rotation;

        // Чтобы письмо не мешало/не триггерило
        var col = _letter.GetComponent<Collider>();
        if (col != null) col.enabled = false;

        if (_audio != null && _paperClip != null)
            _audio.PlayOneShot(_paperClip);

        // Полет к инспекции
        yield return MoveTransform(_letter, _inspectPoint.position, _inspectPoint.rotation, _zoomDuration);

        // Пауза в инспекции
        yield return new WaitForSeconds(_inspectHold);

        // Возврат письма в ящик
        yield return MoveTransform(_letter, letterStartPos, letterStartRot, 0.12f);

        // 2) Отключаем физику ящика полностью
        DisableBundlePhysics();

        // 3) Ящик подаётся в руку и становится дочерним HandPoint
        Vector3 startPos = transform.position;
        Quaternion startRot = transform.rotation;

        // The hand pose is read once, so the glide aims at where the hand was when it began; the
        // final snap and parenting then correct for any movement since.
        Vector3 endPos = _handPoint.position;
        Quaternion endRot = _handPoint.rotation;

        float t = 0f;
        while (t < _toHandDuration)
        {
            // If _toHandDuration is 0 or negative the loop never runs, and the box jumps straight
            // to the end pose.
            float p = t / _toHandDuration;
            transform.position = Vector3.Lerp(startPos, endPos, p);
            transform.rotation = Quaternion.Slerp(startRot, endRot, p);
            t += Time.deltaTime;
            yield return null;
        }

        transform.position = endPos;
        transform.rotation = endRot;

        // ПРИКЛЕИВАЕМ к рукам
        transform.SetParent(_handPoint, true);

        // Финальный локальный офсет/поворот "в руках"
        transform.localPosition = new Vector3(0f, -0.12f, 0.55f);
        // Together with the local offset (0, -0.12, 0.55) set just before, this zero rotation
        // replaces the world pose that SetParent kept.
        transform.localEulerAngles = Vector3.zero;

        // Разблокируем игрока
        interactor.enabled = true;
        _busy = false;
    }

    private IEnumerator MoveTransform(Transform tr, Vector3 targetPos, Quaternion targetRot, float duration)
    {
        Vector3 startPos = tr.position;
        Quaternion startRot = tr.rotation;

        float t = 0f;
        while (t < duration)
        {
            // Durations at or below 0.0001 use p = 1 to avoid dividing by a near-zero value. For
            // example, 0.35 s at 60 fps takes about 21 frames, and the assignments after the loop
            // land the exact target.
            float p = duration <= 0.0001f ? 1f : (t / duration);
            tr.position = Vector3.Lerp(startPos, targetPos, p);
            tr.rotation = Quaternion.Slerp(startRot, targetRot, p);
            t += Time.deltaTime;
            yield return null;
        }

        tr.position = targetPos;
        tr.rotation = targetRot;
    }

    private void DisableBundlePhysics()
    {
        // A kinematic body with gravity off no longer pulls against the per-frame position writes
        // in Routine.
        var rb = GetComponent<Rigidbody>();
        if (rb != null)
        {
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            rb.isKinematic = true;
            rb.useGravity = false;
        }

        // Отключаем все коллайдеры на ящике и его дочерках
        var cols = GetComponentsInChildren<Collider>();
        for (int i = 0; i < cols.Length; i++)
            cols[i].enabled = false;
    }
}

/*
 * Lets the player take a letter once, inspect it in front of the camera and send it into a gift
 * box, which it then unlocks. Interact looks for an inspect point under the camera if none is set,
 * checks the box references and starts Routine. Routine disables the interactor and flies the
 * letter to the inspect point. It parents the letter there so it follows the camera, waits, flies
 * it to the box slot, calls GiftBoxLock.UnlockBox and deactivates the letter.
 */
using System.Collections;
using UnityEngine;

[DisallowMultipleComponent]
public class LetterInspectAndMergeToBox : MonoBehaviour, IInteractable
{
    [Header("Prompt")]
    [SerializeField] private string _prompt = "Взять письмо (E)";

    [Header("Links")]
    [SerializeField] private GiftBoxLock _targetBox;                 // LockedGiftBox
    [SerializeField] private Transform _boxLetterSlot;               // BoxLetterSlot (под коробкой)
    [SerializeField] private Transform _inspectPoint;

    [Header("Timings")]
    [SerializeField] private float _flyToInspect = 0.25f;
    [SerializeField] private float _inspectHold = 3f;
    [SerializeField] private float _flyToBox = 0.25f;

    [Header("Inspect offsets (чтобы было ПЕРЕДОМ)")]
    [Tooltip("Позиция письма относительно InspectPoint.")]
    [SerializeField] private Vector3 _inspectLocalPos = Vector3.zero;
    [Tooltip("Поворот письма относительно InspectPoint. Часто нужно (0,180,0) или (180,0,0).")]
    [SerializeField] private Vector3 _inspectLocalEuler = new Vector3(0f, 180f, 0f);

    private bool _done;
    private bool _busy;

    public string GetPrompt()
    {
        if (_done || _busy) return string.Empty;
        return _prompt;
    }

    public void Interact(PlayerInteractor interactor)
    {
        if (_done || _busy) return;
        if (interactor == null) return;

        // Автопоиск InspectPoint (Camera/InspectPoint)
        if (_inspectPoint == null && interactor.CameraTransform != null)
            _inspectPoint = interactor.CameraTransform.Find("InspectPoint");

        // Transform.Find with a plain name searches only the camera's direct children; the result
        // stays in the field, so later calls skip the search.
        if (_inspectPoint == null)
        {
            Debug.LogWarning("Letter: нет Camera/InspectPoint (создай Empty под камерой и назови InspectPoint).");
            return;
        }
        if (_targetBox == null || _boxLetterSlot == null)
        {
            Debug.LogWarning("Letter: не назначены targetBox или boxLetterSlot.");
            return;
        }

        StartCoroutine(Routine(interactor));
    }

    private IEnumerator Routine(PlayerInteractor interactor)
    {
        _busy = true;

        interactor.enabled = false;

        var col = GetComponent<Collider>();
        if (col) col.enabled = false;

        // Unparenting first makes the world-space flight independent of any parent that moves
        // during it.
        transform.SetParent(null, true);

        yield return MoveTo(_inspectPoint.position, _inspectPoint.rotation, _flyToInspect);

        // Чтобы письмо двигалось вместе с камерой во время инспекции:
        transform.SetParent(_inspectPoint, true);
        // These local values override the pose that SetParent preserved, so the inspector fields
        // decide the letter's offset and facing relative to the camera.
        transform.localPosition = _inspectLocalPos;
        transform.localRotation = Quaternion.Euler(_inspectLocalEuler);

        yield return new WaitForSeconds(_inspectHold);

        transform.SetParent(null, true);

        yield return MoveTo(_boxLetterSlot.position, _boxLetterSlot.rotation, _flyToBox);

        // Разблокируем коробку
        _targetBox.UnlockBox();

        // Письмо исчезает (оно уже "внутри" коробки)
        gameObject.SetActive(false);

        _done = true;

        interactor.enabled = true;
        _busy = false;
    }

    private IEnumerator MoveTo(Vector3 pos, Quaternion rot, float dur)
    {
        Vector3 p0 = transform.position;
        Quaternion r0 = transform.rotation;

        float t = 0f;
        while (t < dur)
        {
            // Durations at or below 0.0001 use p = 1, which avoids dividing by a near-zero value;
            // the assignments after the loop make the end pose exact.
            float p = dur <= 0.0001f ? 1f : (t / dur);
            transform.position = Vector3.Lerp(p0, pos, p);
            transform.rotation = Quaternion.Slerp(r0, rot, p);
            t += Time.deltaTime;
            yield return null;
        }

        transform.position = pos;
        transform.rotation = rot;
    }
}

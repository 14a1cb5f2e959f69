using System;
using UnityEngine;

/// <summary>
/// Casts a ray from the camera each frame, shows the prompt of what it meets and interacts with it on
/// E. With nothing to act on, the held item is the target, so E drops it.
/// </summary>
[DisallowMultipleComponent]
public class PlayerInteractor : MonoBehaviour
{
    [Header("Точки")]
    [SerializeField] private Transform _cameraTransform;
    [SerializeField] private Transform _handPoint;

    [Header("Взаимодействие")]
    [SerializeField] private float _reach = 2.5f;
    [SerializeField] private KeyCode _interactKey = KeyCode.E;

    [Header("UI")]
    [SerializeField] private InteractionPromptUI _promptUI;

    public Transform HandPoint => _handPoint;
    public Transform CameraTransform => _cameraTransform;

    private void Awake()
    {
        if (_cameraTransform == null) _cameraTransform = transform;
    }

    private void OnDisable()
    {
        if (_promptUI != null) _promptUI.Hide();
    }

    private void Update()
    {
        IInteractable target = FindTarget();

        if (_promptUI != null)
        {
            if (target != null) _promptUI.Show(target.GetPrompt());
            else _promptUI.Hide();
        }

        if (target == null || !Input.GetKeyDown(_interactKey)) return;

        // Первый подбор с эффектом: предмет сначала показывается перед камерой
        var inspect = ((Component)target).GetComponent<PickupInspectEffect>();
        if (inspect != null && inspect.TryPlayOnce(this, _handPoint, () => target.Interact(this)))
            return;

        target.Interact(this);
    }

    /// <summary>
    /// Walks the hits from near to far, past the held item; an interactable with nothing to offer does
    /// not stop the ray, a solid collider without an enabled one does.
    /// </summary>
    private IInteractable FindTarget()
    {
        Component held = HorrorPickupItem.CurrentlyHeld;
        if (held == null) held = PickupItemSmooth.CurrentlyHeld;

        var hits = Physics.RaycastAll(_cameraTransform.position, _cameraTransform.forward, _reach, ~0, QueryTriggerInteraction.Collide);
        Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));

        foreach (var hit in hits)
        {
            if (held != null && hit.transform.IsChildOf(held.transform)) continue;

            var interactable = hit.collider.GetComponentInParent<IInteractable>();
            if (interactable is Behaviour behaviour && !behaviour.enabled) interactable = null;

            if (interactable != null && !string.IsNullOrEmpty(interactable.GetPrompt())) return interactable;
            if (interactable == null && !hit.collider.isTrigger) break;
        }

        return held != null ? held as IInteractable : null;
    }
}

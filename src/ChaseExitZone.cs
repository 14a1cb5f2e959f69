/*
 * Ends a chase when the player walks into this trigger volume. Any entry by an object carrying the
 * player tag tells the chase manager to stop and then raises OnPlayerEscaped. An editor gizmo
 * shows the zone's approximate size.
 */
using UnityEngine;
using UnityEngine.Events;

[DisallowMultipleComponent]
[RequireComponent(typeof(Collider))]
public class ChaseExitZone : MonoBehaviour
{
    [Header("Ссылки")]
    [SerializeField] private HorrorChaseManager _chaseManager;

    [Header("Настройки")]
    [SerializeField] private string _playerTag = "Player";

    [Header("События")]
    public UnityEvent OnPlayerEscaped;

    /// <summary>
    /// Trigger mode is what lets OnTriggerEnter below detect the player passing through, instead of
    /// the collider blocking the player as a solid wall.
    /// </summary>
    private void Reset()
    {
        // Автоматически ставим isTrigger=true, когда компонент добавляют
        Collider col = GetComponent<Collider>();
        col.isTrigger = true;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag(_playerTag))
        {
            return;
        }

        if (_chaseManager != null)
        {
            _chaseManager.StopChase();
        }

        // Fires on every player entry, even when no chase was running.
        OnPlayerEscaped?.Invoke();
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(0f, 1f, 0f, 0.25f);
        Gizmos.DrawCube(transform.position, GetZoneSize());
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(transform.position, GetZoneSize());
    }

    private Vector3 GetZoneSize()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        if (box != null)
        {
            return Vector3.Scale(box.size, transform.localScale);
        }

        SphereCollider sphere = GetComponent<SphereCollider>();
        if (sphere != null)
        {
            return Vector3.one * sphere.radius * 2f;
        }

        return Vector3.one;
    }
}

/*
 * Keeps a box's pickup component disabled and its merged-letter visual hidden until UnlockBox
 * runs, then turns both on; Awake applies the locked state.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class GiftBoxLock : MonoBehaviour
{
    [SerializeField] private HorrorPickupItem _pickup;      // возможность взять ящик
    [SerializeField] private GameObject _letterMergedVisual; // письмо "прилеплено" в ящик (опционально)

    public bool IsUnlocked { get; private set; }

    private void Awake()
    {
        if (_pickup == null) _pickup = GetComponent<HorrorPickupItem>();
        Apply();
    }

    private void Apply()
    {
        if (_pickup != null) _pickup.enabled = IsUnlocked;
        if (_letterMergedVisual != null) _letterMergedVisual.SetActive(IsUnlocked);
    }

    public void UnlockBox()
    {
        // Repeat calls return early, so unlocking is one-way.
        if (IsUnlocked) return;
        IsUnlocked = true;
        Apply();
    }
}

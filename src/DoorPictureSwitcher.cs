/*
 * Keeps a sprite in step with a box collider's enabled state. Each public method changes the
 * collider and then calls UpdateVisual, which shows one sprite while the collider blocks the way
 * and the other while it is off. References left empty in the inspector are filled from the same
 * GameObject in Awake, which also applies the starting sprite.
 */
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(SpriteRenderer))]
public class DoorPictureSwitcher : MonoBehaviour
{
    [Header("Ссылки (если пусто — найдём сами)")]
    [SerializeField] private BoxCollider _boxCollider;
    [SerializeField] private SpriteRenderer _spriteRenderer;

    [Header("Спрайты")]
    [Tooltip("Картинка, когда коллайдер ВКЛЮЧЕН (например, дверь или заколоченный проём).")]
    [SerializeField] private Sprite _spriteWhenColliderOn;

    [Tooltip("Картинка, когда коллайдер ВЫКЛЮЧЕН (например, проход на улицу/лес).")]
    [SerializeField] private Sprite _spriteWhenColliderOff;

    private void Awake()
    {
        if (_boxCollider == null)
        {
            _boxCollider = GetComponent<BoxCollider>();
        }

        if (_spriteRenderer == null)
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
        }

        // На всякий случай выставим правильный спрайт стартово
        UpdateVisual();
    }

    /// <summary>
    /// Отключить коллайдер (обычно вызывается из UnityEvent открытия двери/выхода).
    /// </summary>
    public void DisableCollider()
    {
        // Without a collider there is no state to change, so the sprite is left as it is too.
        if (_boxCollider == null)
        {
            return;
        }

        _boxCollider.enabled = false;
        UpdateVisual();
    }

    /// <summary>
    /// Включить коллайдер (перекрыть выход).
    /// </summary>
    public void EnableCollider()
    {
        if (_boxCollider == null)
        {
            return;
        }

        _boxCollider.enabled = true;
        UpdateVisual();
    }

    /// <summary>
    /// Переключить состояние через один метод.
    /// </summary>
    public void ToggleCollider()
    {
        if (_boxCollider == null)
        {
            return;
        }

        // Flips the current state, so two calls return the collider and sprite to where they
        // started.
        _boxCollider.enabled = !_boxCollider.enabled;
        UpdateVisual();
    }

    /// <summary>
    /// A missing collider counts as off. An unassigned sprite for the chosen state leaves whatever
    /// sprite is currently shown.
    /// </summary>
    private void UpdateVisual()
    {
        if (_spriteRenderer == null)
        {
            return;
        }

        if (_boxCollider != null && _boxCollider.enabled)
        {
            if (_spriteWhenColliderOn != null)
            {
                _spriteRenderer.sprite = _spriteWhenColliderOn;
            }
        }
        else
        {
            if (_spriteWhenColliderOff != null)
            {
                _spriteRenderer.sprite = _spriteWhenColliderOff;
            }
        }
    }
}

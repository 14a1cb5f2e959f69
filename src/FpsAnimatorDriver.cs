/*
 * Copies the character's horizontal speed, sneak flag and grounded flag into Animator parameters
 * every frame, smoothing only the speed.
 */
using UnityEngine;

/// <summary>
/// Управляет параметрами Animator у self-рига.
/// </summary>
public class FpsAnimatorDriver : MonoBehaviour
{
    [Header("Ссылки")]
    [SerializeField] private FpsCharacter _character;
    [SerializeField] private Animator _animator; // Animator ног (source of truth)

    [Header("Параметры Animator")]
    [SerializeField] private string _moveParam = "Move";
    [SerializeField] private string _sneakParam = "Sneak";
    [SerializeField] private string _groundedParam = "Grounded";

    [Header("Сглаживание")]
    [Tooltip("Как быстро параметр Move догоняет реальное движение.")]
    [SerializeField] private float _moveDampTime = 0.1f;

    private int _moveHash;
    private int _sneakHash;
    private int _groundedHash;

    private void Awake()
    {
        if (_character == null) _character = GetComponentInParent<FpsCharacter>();
        if (_animator == null) _animator = GetComponentInChildren<Animator>();

        // Names are hashed once here, so they must match parameters in the controller, and
        // changing the strings at runtime has no effect.
        _moveHash = Animator.StringToHash(_moveParam);
        _sneakHash = Animator.StringToHash(_sneakParam);
        _groundedHash = Animator.StringToHash(_groundedParam);
    }

    private void Update()
    {
        // Nothing is driven if either reference is still missing after the lookups in Awake.
        if (_character == null || _animator == null) return;

        float move = _character.CurrentHorizontalSpeed01;
        bool sneak = _character.IsSneaking;
        bool grounded = _character.IsGrounded;

        // The damped SetFloat overload eases Move toward the target over about _moveDampTime
        // seconds instead of snapping to it. The bools change instantly.
        _animator.SetFloat(_moveHash, move, _moveDampTime, Time.deltaTime);
        _animator.SetBool(_sneakHash, sneak);
        _animator.SetBool(_groundedHash, grounded);
    }
}

using System;
using UnityEngine;

/// <summary>
/// First-person body on a CharacterController: walks relative to its facing, sneaks while the sneak
/// key is held, jumps when grounded and falls under gravity.
/// </summary>
[DisallowMultipleComponent]
[RequireComponent(typeof(CharacterController))]
public class FpsCharacter : MonoBehaviour
{
    [Header("Скорость")]
    [SerializeField] private float _walkSpeed = 3.5f;
    [SerializeField] private float _sneakSpeed = 1.5f;
    [SerializeField] private KeyCode _sneakKey = KeyCode.LeftControl;

    [Header("Прыжок и гравитация")]
    [SerializeField] private float _jumpHeight = 1f;
    [SerializeField] private float _gravity = -9.81f;
    [SerializeField] private KeyCode _jumpKey = KeyCode.Space;

    [Tooltip("Скорость падения, при которой приземление считается жёстким (impact01 = 1).")]
    [SerializeField] private float _hardLandingSpeed = 10f;

    public event Action OnJumped;
    public event Action<float> OnLanded; // 0..1

    public float CurrentHorizontalSpeed01 { get; private set; }
    public bool IsSneaking { get; private set; }
    public bool IsGrounded => _controller != null && _controller.isGrounded;

    private CharacterController _controller;
    private float _verticalVelocity;
    private bool _inAir;

    private void Awake()
    {
        _controller = GetComponent<CharacterController>();
    }

    private void OnDisable()
    {
        CurrentHorizontalSpeed01 = 0f;
    }

    private void Update()
    {
        // The chimney turns the controller off and moves the transform itself.
        if (!_controller.enabled)
        {
            CurrentHorizontalSpeed01 = 0f;
            return;
        }

        IsSneaking = Input.GetKey(_sneakKey);
        var input = Vector3.ClampMagnitude(new Vector3(Input.GetAxis("Horizontal"), 0f, Input.GetAxis("Vertical")), 1f);
        var move = (transform.right * input.x + transform.forward * input.z) * (IsSneaking ? _sneakSpeed : _walkSpeed);

        if (_controller.isGrounded)
        {
            // Небольшая прижимающая скорость, чтобы оставаться на земле
            if (_verticalVelocity < 0f) _verticalVelocity = -2f;

            if (Input.GetKeyDown(_jumpKey))
            {
                _verticalVelocity = Mathf.Sqrt(_jumpHeight * -2f * _gravity);
                _inAir = true;
                OnJumped?.Invoke();
            }
        }

        _verticalVelocity += _gravity * Time.deltaTime;
        float fallSpeed = -_verticalVelocity;
        _controller.Move((move + Vector3.up * _verticalVelocity) * Time.deltaTime);

        CurrentHorizontalSpeed01 = Mathf.Clamp01(move.magnitude / _walkSpeed);

        if (!_controller.isGrounded)
        {
            _inAir = true;
        }
        else if (_inAir)
        {
            _inAir = false;
            OnLanded?.Invoke(Mathf.Clamp01(fallSpeed / _hardLandingSpeed));
        }
    }
}

/*
 * Adds noise to the NoiseMeter from the FpsCharacter's jump and landing events, scaling both down
 * while sneaking. Handlers are attached in OnEnable and removed in OnDisable. Unity runs Awake
 * before OnEnable on the same component, so an _fps found in Awake is already there to subscribe
 * to.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class JumpLandingNoiseEmitter : MonoBehaviour
{
    [Header("Ссылки")]
    [SerializeField] private FpsCharacter _fps;
    [SerializeField] private NoiseMeter _noiseMeter;

    [Header("Шум")]
    [Tooltip("Шум в момент отрыва от земли (прыжок).")]
    [SerializeField] private float _jumpNoise = 0.10f;

    [Tooltip("Базовый шум при приземлении.")]
    [SerializeField] private float _landNoiseBase = 0.25f;

    [Tooltip("Доп. шум при сильном приземлении (умножается на impact01).")]
    [SerializeField] private float _landNoiseImpact = 0.55f;

    [Tooltip("Если крадёмся — приземление чуть тише.")]
    [SerializeField] private float _sneakMultiplier = 0.75f;

    private void Reset()
    {
        _fps = GetComponent<FpsCharacter>();
    }

    private void Awake()
    {
        if (_fps == null) _fps = GetComponent<FpsCharacter>();

        if (_noiseMeter == null)
            _noiseMeter = FindFirstObjectByType<NoiseMeter>();
    }

    private void OnEnable()
    {
        if (_fps == null) return;
        _fps.OnJumped += HandleJumped;
        _fps.OnLanded += HandleLanded;
    }

    private void OnDisable()
    {
        if (_fps == null) return;
        _fps.OnJumped -= HandleJumped;
        _fps.OnLanded -= HandleLanded;
    }

    private void HandleJumped()
    {
        // Events that arrive after the meter has failed are ignored.
        if (_noiseMeter == null || _noiseMeter.IsFailed) return;

        float mult = (_fps != null && _fps.IsSneaking) ? _sneakMultiplier : 1f;
        _noiseMeter.AddNoise(_jumpNoise * mult);
    }

    private void HandleLanded(float impact01)
    {
        if (_noiseMeter == null || _noiseMeter.IsFailed) return;

        float mult = (_fps != null && _fps.IsSneaking) ? _sneakMultiplier : 1f;
        // Example at the defaults: impact01 of 0.5 gives 0.25 + 0.55 × 0.5 = 0.525, or about 0.394
        // while sneaking. Values of impact01 above 1 are capped.
        float add = _landNoiseBase + _landNoiseImpact * Mathf.Clamp01(impact01);
        _noiseMeter.AddNoise(add * mult);
    }
}

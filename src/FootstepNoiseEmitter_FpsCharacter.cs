/*
 * Turns the character's horizontal movement into noise on the shared NoiseMeter and plays footstep
 * clips picked by the current surface. Each frame Update reads speed, grounded and sneak state
 * from FpsCharacter. It adds a one-off start noise when movement begins, then on each elapsed step
 * interval adds a base share plus a per-step noise and plays a clip. SetSurface only swaps which
 * clip array is used; noise amounts do not depend on the surface.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class FootstepNoiseEmitter_FpsCharacter : MonoBehaviour
{
    [Header("Ссылки")]
    [SerializeField] private FpsCharacter _fps;
    [SerializeField] private NoiseMeter _noiseMeter;

    [Header("ЗВУК ШАГОВ")]
    [SerializeField] private AudioSource _stepSource;
    [SerializeField] private AudioClip[] _woodSteps;
    [SerializeField] private AudioClip[] _carpetSteps;
    [SerializeField] private AudioClip[] _roofSteps;

    [Header("Текущая поверхность")]
    [SerializeField] private SurfaceType _currentSurface = SurfaceType.Wood;

    public enum SurfaceType
    {
        Wood,
        Carpet,
        Roof
    }

    [Header("Базовый шум движения")]
    [SerializeField] private float _baseMoveNoisePerSecond = 0.03f;

    [Header("Шум за шаг")]
    [SerializeField] private float _noisePerStepNormal = 0.104f;
    [SerializeField] private float _noisePerStepSneak = 0.076f;

    [Header("Интервал шагов (сек)")]
    [SerializeField] private float _stepIntervalNormal = 0.40f;
    [SerializeField] private float _stepIntervalSneak = 0.55f;

    [Header("Фильтры")]
    [SerializeField] private float _minMove01 = 0.15f;
    [SerializeField] private bool _onlyWhenGrounded = true;

    [Header("Анти-чит микрошагами")]
    [Tooltip("Шум, который даётся при СТАРТЕ движения (чтобы нельзя было спамить микрошаг).")]
    [SerializeField] private float _startMoveNoiseNormal = 0.06f;
    [SerializeField] private float _startMoveNoiseSneak = 0.03f;

    [Tooltip("Минимальное время между стартовыми шумами (сек).")]
    [SerializeField] private float _startNoiseCooldown = 0.18f;

    [SerializeField] private float _stepVolumeNormal = 0.7f;
    [SerializeField] private float _stepVolumeSneak = 0.35f;

    /// <summary>
    /// _timer counts time toward the next step, _wasMoving keeps last frame's movement state to
    /// detect starts, and _startCooldownTimer limits how often the start noise can fire.
    /// </summary>
    private float _timer;
    private bool _wasMoving;
    private float _startCooldownTimer;

    private void Reset()
    {
        _fps = GetComponent<FpsCharacter>();
        _stepSource = GetComponent<AudioSource>();
    }

    private void Awake()
    {
        if (_fps == null) _fps = GetComponent<FpsCharacter>();
        if (_noiseMeter == null) _noiseMeter = FindFirstObjectByType<NoiseMeter>();
        if (_stepSource == null) _stepSource = GetComponent<AudioSource>();
    }

    public void SetSurface(SurfaceType surface)
    {
        _currentSurface = surface;
    }

    private void Update()
    {
        if (_fps == null || _noiseMeter == null) return;
        if (_noiseMeter.IsFailed) return;

        if (_startCooldownTimer > 0f)
            _startCooldownTimer -= Time.deltaTime;

        // Leaving the ground resets step progress and movement state, so walking on after landing
        // counts as a new start and can add start noise again.
        if (_onlyWhenGrounded && !_fps.IsGrounded)
        {
            _timer = 0f;
            _wasMoving = false;
            return;
        }

        float speed01 = _fps.CurrentHorizontalSpeed01;
        // Movement below _minMove01 counts as standing still; at the defaults a speed01 of 0.1
        // produces no steps.
        bool movingNow = speed01 >= _minMove01;

        bool sneak = _fps.IsSneaking;
        float interval = sneak ? _stepIntervalSneak : _stepIntervalNormal;
        float stepNoise = sneak ? _noisePerStepSneak : _noisePerStepNormal;

        // Start noise fires on the frame movement begins, at most once per cooldown; resetting
        // _timer makes the first regular step come a full interval later.
        if (movingNow && !_wasMoving && _startCooldownTimer <= 0f)
        {
            float startNoise = sneak ? _startMoveNoiseSneak : _startMoveNoiseNormal;
            _noiseMeter.AddNoise(startNoise * Mathf.Clamp01(speed01));

            PlayFootstep(sneak);

            _startCooldownTimer = _startNoiseCooldown;
            _timer = 0f;
        }

        if (movingNow)
        {
            _timer += Time.deltaTime;

            if (_timer >= interval)
            {
                // Example at the defaults, normal walk at speed01 1: the base share is 0.03 × 1 ×
                // 0.40 × 0.6 = 0.0072, plus step noise 0.104, about 0.111 per step, one step every
                // 0.4 s.
                float perStepBase = _baseMoveNoisePerSecond * speed01 * interval * 0.6f;
                _noiseMeter.AddNoise(perStepBase);

                // Subtracting instead of zeroing keeps the leftover time, so step timing does not
                // drift with frame rate.
                _timer -= interval;
                _noiseMeter.AddNoise(stepNoise * Mathf.Clamp01(speed01));

                PlayFootstep(sneak);
            }
        }
        else
        {
            _timer = 0f;
        }

        _wasMoving = movingNow;
    }

    private void PlayFootstep(bool sneak)
    {
        if (_stepSource == null) return;

        AudioClip[] clips = _currentSurface switch
        {
            SurfaceType.Carpet => _carpetSteps,
            SurfaceType.Roof => _roofSteps,
            _ => _woodSteps
        };

        if (clips == null || clips.Length == 0) return;

        int idx = Random.Range(0, clips.Length);
        float volume = sneak ? _stepVolumeSneak : _stepVolumeNormal;

        _stepSource.PlayOneShot(clips[idx], volume);
    }
}

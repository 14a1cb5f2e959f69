/*
 * Trigger volume that reacts when a collider with the player tag enters, either adding a fixed
 * amount of noise or failing the meter at once. In OncePerEnter mode it fires once and not again
 * until the player leaves. In RepeatWithCooldown mode each entry can fire if the cooldown since
 * the last firing has passed. The NoiseMeter is always found by scene search in Awake, not set in
 * the inspector.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class NoiseZoneTrigger : MonoBehaviour
{
    [Header("Настройки")]
    [SerializeField] private TriggerMode _mode = TriggerMode.OncePerEnter;

    [Tooltip("Если true — мгновенный провал вместо добавки шума (для игрушек).")]
    [SerializeField] private bool _instantFail = false;

    [Tooltip("Добавка шума при срабатывании (0..1).")]
    [SerializeField] private float _noiseAdd = 0.60f;

    [Tooltip("Кулдаун между срабатываниями (сек), если выбран RepeatWithCooldown.")]
    [SerializeField] private float _cooldown = 0.80f;

    [Header("Фильтр")]
    [Tooltip("Тег игрока. Поставь Player на объект игрока.")]
    [SerializeField] private string _playerTag = "Player";

    public enum TriggerMode
    {
        OncePerEnter,
        RepeatWithCooldown
    }

    private NoiseMeter _noiseMeter;
    private bool _used;
    private float _nextAllowedTime;

    private void Awake()
    {
        _noiseMeter = FindFirstObjectByType<NoiseMeter>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (_noiseMeter == null || _noiseMeter.IsFailed) return;
        if (!other.CompareTag(_playerTag)) return;

        if (_mode == TriggerMode.OncePerEnter)
        {
            // OncePerEnter fires once per entry; OnTriggerExit clears the flag.
            if (_used) return;
            _used = true;
            Fire();
            return;
        }

        // RepeatWithCooldown
        if (Time.time < _nextAllowedTime) return;
        // Example: with the 0.8 s default, a firing at 10.0 s blocks further firings until 10.8 s.
        _nextAllowedTime = Time.time + _cooldown;
        Fire();
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag(_playerTag)) _used = false;
    }

    private void Fire()
    {
        if (_instantFail)
        {
            // Fail bypasses AddNoise, so the meter fails even when its level is low.
            _noiseMeter.Fail();
            return;
        }

        _noiseMeter.AddNoise(_noiseAdd);
    }
}

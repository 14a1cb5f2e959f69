/*
 * Holds a noise level from 0 to 1 that rises through AddNoise, decays over time in Update, and
 * latches into a failed state once it reaches _failThreshold. Listeners get OnNoiseChanged with
 * the new level and OnFailed once per failure. ResetNoise is the only way to clear the failure.
 */
using System;
using UnityEngine;

public class NoiseMeter : MonoBehaviour
{
    [Header("Текущее значение (0..1)")]
    [SerializeField, Range(0f, 1f)] private float _noise = 0f;

    [Header("Настройки")]
    [SerializeField] private float _decayPerSecond = 0.35f; // скорость успокоения (шум уменьшается)
    [SerializeField] private float _failThreshold = 1f;     // когда считаем провал

    public event Action<float> OnNoiseChanged; // шлём 0..1
    public event Action OnFailed;

    public float Noise01 => _noise;
    public bool IsFailed { get; private set; }

    private void Update()
    {
        if (IsFailed) return;

        // плавное успокоение
        if (_noise > 0f)
        {
            // Example at the default decay of 0.35 per second: a level of 0.7 falls to zero in 2
            // seconds.
            _noise = Mathf.Max(0f, _noise - _decayPerSecond * Time.deltaTime);
            OnNoiseChanged?.Invoke(_noise);
        }
    }

    public void AddNoise(float amount)
    {
        if (IsFailed) return;
        if (amount <= 0f) return;

        float before = _noise;
        _noise = Mathf.Clamp01(_noise + amount);

        // No change event is sent when the level was already at 1 and could not grow.
        if (!Mathf.Approximately(before, _noise))
            OnNoiseChanged?.Invoke(_noise);

        if (_noise >= _failThreshold)
            Fail();
    }

    // чтобы геймплей мог провалить мгновенно
    public void Fail()
    {
        if (IsFailed) return;
        IsFailed = true;
        OnFailed?.Invoke();
    }

    // чтобы рестарт уровня мог сбросить
    public void ResetNoise()
    {
        IsFailed = false;
        _noise = 0f;
        OnNoiseChanged?.Invoke(_noise);
    }
}

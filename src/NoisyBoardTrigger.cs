/*
 * One-shot trigger: when any collider in an FpsCharacter hierarchy enters, it plays a creak and
 * adds a fixed amount to the NoiseMeter.
 */
using UnityEngine;

/// <summary>
/// Одноразовая ловушка шума: игрок заходит сверху и скрипит доской -> шум +0.35, один раз.
/// Финал не влияет.
/// </summary>
public class NoisyBoardTrigger : MonoBehaviour
{
    [SerializeField] private NoiseMeter _noiseMeter;
    [SerializeField] private AudioSource _source;
    [SerializeField] private AudioClip _creak;

    [SerializeField] private float _noise = 0.35f;

    private bool _used;

    private void Awake()
    {
        if (_noiseMeter == null)
            _noiseMeter = FindFirstObjectByType<NoiseMeter>();

        if (_source == null)
            _source = GetComponent<AudioSource>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (_used) return;

        var player = other.GetComponentInParent<FpsCharacter>();
        if (player == null) return;

        // The flag is set before the effects, so later entries do nothing even when the sound or
        // the meter is missing.
        _used = true;

        if (_creak != null && _source != null)
            _source.PlayOneShot(_creak, 1f);

        if (_noiseMeter != null)
            _noiseMeter.AddNoise(_noise);
    }
}

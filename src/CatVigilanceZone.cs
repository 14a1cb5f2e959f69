/*
 * Keeps a 0..1 vigilance value that changes only while the player is inside this trigger. Trigger
 * enter and exit set the inside flag, and Update changes the value by a per-second rate. Crossing
 * the wake threshold calls WakeUp once, which plays a clip, raises OnCatWokeUp and then either
 * fails or adds noise on the NoiseMeter. OnVigilanceChanged fires on each real change, and also on
 * enter, exit and reset.
 */
using System;
using UnityEngine;

[DisallowMultipleComponent]
public class CatVigilanceZone : MonoBehaviour
{
    [Header("Ссылки")]
    [SerializeField] private NoiseMeter _noiseMeter;
    [SerializeField] private FpsCharacter _player;

    [Header("Детект")]
    [SerializeField] private string _playerTag = "Player";

    [Header("Бдительность (0..1)")]
    [Range(0f, 1f)]
    [SerializeField] private float _vigilance = 0f;

    [Tooltip("Рост бдительности в секунду, если игрок идёт (НЕ крадётся) рядом.")]
    [SerializeField] private float _raisePerSecond = 0.85f;

    [Tooltip("Падение бдительности в секунду, если игрок крадётся рядом.")]
    [SerializeField] private float _lowerPerSecond = 0.35f;

    [Tooltip("Если игрок стоит почти неподвижно — бдительность чуть падает.")]
    [SerializeField] private float _idleLowerPerSecond = 0.25f;

    [Tooltip("Минимальная скорость (0..1), чтобы считалось что игрок идёт рядом.")]
    [SerializeField] private float _minMove01 = 0.12f;

    [Tooltip("Порог, когда кот проснулся и ты палишься.")]
    [SerializeField] private float _wakeThreshold = 1f;

    [Header("Что происходит при пробуждении")]
    [Tooltip("Если true — мгновенный провал через NoiseMeter.Fail().")]
    [SerializeField] private bool _failOnWake = true;

    [Tooltip("Если failOnWake=false, то добавим шум до максимума.")]
    [SerializeField] private float _noiseOnWake = 1f;

    [Header("Опционально: звуки кота")]
    [SerializeField] private AudioSource _catAudio;           // AudioSource, из которого кот может говорить
    [SerializeField] private AudioClip _catWakeClip;          // проснулся

    public bool IsPlayerInside => _playerInside;
    public float Vigilance01 => _vigilance;

    public event Action<float> OnVigilanceChanged;
    public event Action OnCatWokeUp;

    private bool _playerInside;
    private bool _woke;

    private void Awake()
    {
        if (_noiseMeter == null)
            _noiseMeter = FindFirstObjectByType<NoiseMeter>();

        if (_player == null)
            _player = FindFirstObjectByType<FpsCharacter>();
    }

    private void Update()
    {
        // Vigilance freezes rather than decays when the player is outside, after waking, after the
        // noise meter has failed, or with no player found.
        if (!_playerInside) return;
        if (_woke) return;
        if (_noiseMeter != null && _noiseMeter.IsFailed) return;
        if (_player == null) return;

        float prev = _vigilance;

        float move = _player.CurrentHorizontalSpeed01;
        bool sneak = _player.IsSneaking;

        // Idle is checked first, so a player below _minMove01 loses vigilance whether sneaking or
        // not. With defaults, walking for 0.5 s raises 0 to 0.425, and sneaking for 1 s then
        // lowers it to 0.075.
        if (move < _minMove01)
        {
            // стоишь рядом
            _vigilance = Mathf.Max(0f, _vigilance - _idleLowerPerSecond * Time.deltaTime);
        }
        else if (!sneak)
        {
            // идёшь рядом (не крадёшься) — растёт
            _vigilance = Mathf.Min(1f, _vigilance + _raisePerSecond * Time.deltaTime);
        }
        else
        {
            // крадёшься рядом — успокаиваешь
            _vigilance = Mathf.Max(0f, _vigilance - _lowerPerSecond * Time.deltaTime);
        }

        // Approximately skips the event when clamping left the value unchanged, for example while
        // idling at 0.
        if (!Mathf.Approximately(prev, _vigilance))
            OnVigilanceChanged?.Invoke(_vigilance);

        // The rise is clamped at 1, so a _wakeThreshold above 1 is never reached.
        if (_vigilance >= _wakeThreshold)
            WakeUp();
    }

    private void WakeUp()
    {
        // _woke keeps waking one-shot until ResetVigilance clears it.
        if (_woke) return;
        _woke = true;

        if (_catAudio != null && _catWakeClip != null)
            _catAudio.PlayOneShot(_catWakeClip, 1f);

        OnCatWokeUp?.Invoke();

        if (_noiseMeter != null)
        {
            if (_failOnWake)
                _noiseMeter.Fail();
            else
                _noiseMeter.AddNoise(_noiseOnWake);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!IsPlayer(other)) return;
        _playerInside = true;
        OnVigilanceChanged?.Invoke(_vigilance); // чтобы UI мог почти сразу целиком проявиться
    }

    private void OnTriggerExit(Collider other)
    {
        if (!IsPlayer(other)) return;
        _playerInside = false;
        OnVigilanceChanged?.Invoke(_vigilance);
    }

    private bool IsPlayer(Collider other)
    {
        // The tag match is tried first. An object without the tag still counts if an FpsCharacter
        // is on it or on a parent.
        if (!string.IsNullOrEmpty(_playerTag) && other.CompareTag(_playerTag))
            return true;

        return other.GetComponentInParent<FpsCharacter>() != null;
    }

    // Если хочешь “сбрасывать” зону при рестарте/загрузке сцены
    public void ResetVigilance()
    {
        _woke = false;
        _vigilance = 0f;
        OnVigilanceChanged?.Invoke(_vigilance);
    }
}

/*
 * Counts a level down in whole seconds while showing a clock that starts at a set time of day.
 * Update adds frame time, turns each full second into one tick and refreshes the label. On the
 * last tick it writes 00:00:00 and asks the StealthFailHandler to fail with a message. Ticking
 * pauses while stopped or while the fail handler reports a fail running.
 */
using TMPro;
using UnityEngine;

[DisallowMultipleComponent]
public class MidnightLevelTimer : MonoBehaviour
{
    [Header("UI")]
    [SerializeField] private TextMeshProUGUI _clockLabel;

    [Header("Длительность до 00:00:00 (сек)")]
    [SerializeField] private int _durationSeconds = 90;

    [Header("Стартовое время (реальные часы)")]
    [SerializeField, Range(0, 23)] private int _startHour = 23;
    [SerializeField, Range(0, 59)] private int _startMinute = 58;
    [SerializeField, Range(0, 59)] private int _startSecond = 30;

    [Header("Проигрыш")]
    [SerializeField] private StealthFailHandler _failHandler;

    [TextArea]
    [SerializeField] private string _timeFailText = "Время вышло! Хо-хо-хо!";

    private int _startSecondsOfDay;
    private int _passedSeconds;
    private float _accum;
    private bool _expired;
    private bool _stopped;

    private void Awake()
    {
        if (_failHandler == null)
        {
            _failHandler = FindFirstObjectByType<StealthFailHandler>();
        }

        // Duration is forced to at least one second. The defaults give 23*3600 + 58*60 + 30 =
        // 86310, and adding 90 lands exactly on midnight.
        _durationSeconds = Mathf.Max(1, _durationSeconds);
        _startSecondsOfDay = _startHour * 3600 + _startMinute * 60 + _startSecond;

        ResetTimer();
    }

    private void Update()
    {
        if (_stopped || _expired)
        {
            return;
        }

        if (_failHandler != null && _failHandler.IsFailRunning)
        {
            return;
        }

        _accum += Time.deltaTime;

        // The loop ticks once per whole second, so long frames can advance several seconds. It
        // stops at expiry, and leftover time is then ignored.
        while (_accum >= 1f && !_expired)
        {
            _accum -= 1f;
            _passedSeconds++;

            if (_passedSeconds >= _durationSeconds)
            {
                _passedSeconds = _durationSeconds;
                _expired = true;

                if (_clockLabel != null)
                {
                    _clockLabel.text = "00:00:00";
                }

                _failHandler?.TriggerFail(_timeFailText);
                return;
            }

            UpdateClockUI();
        }
    }

    private void UpdateClockUI()
    {
        if (_clockLabel == null)
        {
            return;
        }

        // With defaults, 86310 plus 45 passed gives 86355, shown as 23:59:15. The modulo wraps
        // totals past 86400 back to the start of the day.
        int sec = (_startSecondsOfDay + _passedSeconds) % 86400;

        int hours = sec / 3600;
        int minutes = (sec % 3600) / 60;
        int seconds = sec % 60;

        _clockLabel.text = $"{hours:00}:{minutes:00}:{seconds:00}";
    }

    public void StopTimer()
    {
        _stopped = true;
    }

    public void ResumeTimer()
    {
        _stopped = false;
    }

    public void ResetTimer()
    {
        _expired = false;
        _stopped = false;
        _passedSeconds = 0;
        _accum = 0f;

        UpdateClockUI();
    }
}

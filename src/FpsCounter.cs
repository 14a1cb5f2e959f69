/*
 * Shows frames per second in a TextMeshPro label, coloured by performance band. It updates either
 * every frame or with an average refreshed once per interval.
 */
using UnityEngine;
using TMPro;

[DisallowMultipleComponent]
public class FpsCounter : MonoBehaviour
{
    [Header("UI")]
    [SerializeField] private TextMeshProUGUI _label;

    [Header("Настройки")]
    [Tooltip("Как часто обновлять текст (в секундах). 0.2–0.5 достаточно.")]
    [SerializeField] private float _updateInterval = 0.3f;

    [Tooltip("Показывать усреднённый FPS за интервал, а не мгновенный.")]
    [SerializeField] private bool _averageOverInterval = true;

    private float _timeLeft;
    private float _accum;
    private int _frames;

    private void Awake()
    {
        if (_label == null)
        {
            _label = GetComponentInChildren<TextMeshProUGUI>();
            if (_label == null)
            {
                Debug.LogWarning("FpsCounter: не назначен TextMeshProUGUI!");
            }
        }
    }

    private void OnEnable()
    {
        // Starts a fresh interval each time the component is enabled, discarding partial counts.
        _timeLeft = _updateInterval;
        _accum = 0f;
        _frames = 0;
    }

    private void Update()
    {
        // Unscaled time keeps the counter working while Time.timeScale is zero, such as on a
        // paused end screen.
        float currentFps = 1.0f / Time.unscaledDeltaTime;

        if (_averageOverInterval)
        {
            _timeLeft -= Time.unscaledDeltaTime;
            _accum += currentFps;
            _frames++;

            if (_timeLeft <= 0f)
            {
                // Averages the per-frame FPS values rather than dividing frames by elapsed time.
                // Max guards against dividing by zero frames.
                float avgFps = _accum / Mathf.Max(_frames, 1);
                UpdateLabel(avgFps);

                _timeLeft = _updateInterval;
                _accum = 0f;
                _frames = 0;
            }
        }
        else
        {
            // Показываем мгновенный FPS без усреднения
            UpdateLabel(currentFps);
        }
    }

    private void UpdateLabel(float fps)
    {
        if (_label == null) return;

        // Rounds to a whole number. Below 30 the label turns red, below 60 yellow, otherwise
        // green, so 45 FPS shows yellow and exactly 60 shows green.
        _label.text = string.Format("{0:0} FPS", fps);

        // Красим в зависимости от порога производительности
        if (fps < 30f) _label.color = Color.red;
        else if (fps < 60f) _label.color = Color.yellow;
        else _label.color = Color.green;
    }
}

/*
 * Draws the NoiseMeter level as a filled Image that eases toward the current value and shifts its
 * color between normal, danger and failed tints. It can also jitter the bar's RectTransform while
 * in the danger zone. It polls Noise01 and IsFailed every frame instead of using the meter's
 * events.
 */
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class NoiseUI : MonoBehaviour
{
    [Header("Ссылки")]
    [SerializeField] private NoiseMeter _noiseMeter;
    [SerializeField] private Image _fillImage;

    [Header("Плавность")]
    [SerializeField] private float _lerpSpeed = 12f;

    [Header("Цвета")]
    [Tooltip("Обычный цвет, когда шум низкий.")]
    [SerializeField] private Color _normalColor = Color.white;

    [Tooltip("Цвет, когда шум опасно высокий.")]
    [SerializeField] private Color _dangerColor = Color.red;

    [Tooltip("Цвет при провале (можно сделать темнее/ярче).")]
    [SerializeField] private Color _failedColor = new Color(0.8f, 0f, 0f, 1f);

    [Header("Пороги")]
    [Tooltip("С этого значения начинаем краснеть.")]
    [Range(0f, 1f)]
    [SerializeField] private float _dangerThreshold = 0.7f;

    [Tooltip("Насколько плавно меняется цвет (в сек).")]
    [SerializeField] private float _colorLerpSpeed = 14f;

    [Header("Опционально: дрожание в опасной зоне")]
    [SerializeField] private bool _shakeInDanger = true;
    [SerializeField] private float _shakePixels = 2f;

    private float _uiValue;
    private Color _currentColor;

    private RectTransform _rt;
    /// <summary>
    /// Position captured in Awake; the shake offsets from it and returns to it.
    /// </summary>
    private Vector2 _baseAnchoredPos;

    private void Awake()
    {
        if (_noiseMeter == null)
            _noiseMeter = FindFirstObjectByType<NoiseMeter>();

        _rt = GetComponent<RectTransform>();
        if (_rt != null) _baseAnchoredPos = _rt.anchoredPosition;

        if (_fillImage != null)
        {
            // Forced to Filled so that fillAmount has a visible effect.
            _fillImage.type = Image.Type.Filled;
            _currentColor = _fillImage.color;
        }
        else
        {
            _currentColor = _normalColor;
        }
    }

    private void Update()
    {
        if (_noiseMeter == null || _fillImage == null) return;

        // 1) заполнение
        float target = Mathf.Clamp01(_noiseMeter.Noise01);
        // Frame-rate independent smoothing: each frame closes the fraction 1 − e^(−speed·dt) of
        // the gap. At speed 12 and dt 1/60 that is about 18% of the remaining difference.
        _uiValue = Mathf.Lerp(_uiValue, target, 1f - Mathf.Exp(-_lerpSpeed * Time.deltaTime));
        _fillImage.fillAmount = _uiValue;

        // 2) цвет (плавно)
        Color targetColor;

        if (_noiseMeter.IsFailed)
        {
            targetColor = _failedColor;
        }
        else
        {
            // The danger color is chosen from the smoothed bar value, not the raw noise, so it
            // lags behind sudden spikes.
            targetColor = (_uiValue >= _dangerThreshold) ? _dangerColor : _normalColor;
        }

        _currentColor = Color.Lerp(
            _currentColor,
            targetColor,
            1f - Mathf.Exp(-_colorLerpSpeed * Time.deltaTime)
        );

        _fillImage.color = _currentColor;

        // 3) опционально: дрожание только когда опасно (и не провал)
        if (_shakeInDanger && _rt != null)
        {
            // Picks a new random offset of up to _shakePixels on each axis every frame; when the
            // danger ends or the meter fails, the bar snaps back to its base position.
            if (!_noiseMeter.IsFailed && _uiValue >= _dangerThreshold)
            {
                float x = UnityEngine.Random.Range(-_shakePixels, _shakePixels);
                float y = UnityEngine.Random.Range(-_shakePixels, _shakePixels);
                _rt.anchoredPosition = _baseAnchoredPos + new Vector2(x, y);
            }
            else
            {
                _rt.anchoredPosition = _baseAnchoredPos;
            }
        }
    }
}

/*
 * Turns a noise failure into a scripted loss. It listens for the meter's OnFailed or takes a
 * direct TriggerFail call, then disables player control, shows the fail panel and text, fires the
 * clap animation trigger, plays the ho-ho clip, waits and reloads the active scene. _started lets
 * the sequence run at most once per scene load, and IsFailRunning exposes it. References are found
 * in Awake before OnEnable subscribes, so a meter found there still gets the handler attached.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class StealthFailHandler : MonoBehaviour
{
    [Header("Ссылки (шум)")]
    [SerializeField] private NoiseMeter _noiseMeter;

    [Header("Отключение управления")]
    [SerializeField] private FpsCharacter _fpsCharacter;
    [SerializeField] private MonoBehaviour[] _extraControlsToDisable;

    [Header("UI (опционально)")]
    [SerializeField] private CanvasGroup _panel;
    [SerializeField] private TextMeshProUGUI _label;
    [TextArea]
    [SerializeField] private string _failText = "Тебя спалили! Хо-хо-хо!";

    [Header("Анимация Деда Мороза")]
    [Tooltip("Имя Trigger параметра в Animator (например: Clap)")]
    [SerializeField] private string _clapTriggerName = "Clap";
    [Tooltip("Сколько секунд длится хлопок (до паузы и рестарта)")]
    [SerializeField] private float _clapDuration = 1f;
    [SerializeField] private Animator _santaAnimator;

    [Header("Звук (Хо-хо)")]
    [SerializeField] private AudioSource _audio;
    [SerializeField] private AudioClip _hohoClip;
    [SerializeField] private float _hohoVolume = 1f;

    [Header("Пауза после хлопка")]
    [SerializeField] private float _waitAfterClap = 1f;

    private bool _started;
    /// <summary>
    /// Computed once in Awake from _clapTriggerName; renaming it at runtime does not change the
    /// trigger used.
    /// </summary>
    private int _clapTriggerHash;
    private void Awake()
    {
        // автопоиск, если не назначено
        if (_noiseMeter == null) _noiseMeter = FindFirstObjectByType<NoiseMeter>();
        if (_fpsCharacter == null) _fpsCharacter = FindFirstObjectByType<FpsCharacter>();
        if (_santaAnimator == null) _santaAnimator = FindFirstObjectByType<Animator>();
        if (_audio == null) _audio = GetComponent<AudioSource>();

        _clapTriggerHash = Animator.StringToHash(_clapTriggerName);

        // The panel starts hidden and only appears when the fail sequence runs.
        SetPanelVisible(false);
    }

    private void OnEnable()
    {
        if (_noiseMeter != null)
            _noiseMeter.OnFailed += HandleNoiseFailed;
    }

    private void OnDisable()
    {
        if (_noiseMeter != null)
            _noiseMeter.OnFailed -= HandleNoiseFailed;
    }

    private void HandleNoiseFailed()
    {
        // когда шум 1.0 — запускаем фейл
        TriggerFail(null);
    }

    /// <summary>
    /// Можно вызывать и с текстом, и без него.
    /// </summary>
    public void TriggerFail(string text)
    {
        if (_started) return;
        _started = true;

        // A non-blank text replaces _failText; null, empty or whitespace keeps the configured
        // text.
        if (!string.IsNullOrWhiteSpace(text))
            _failText = text;

        // Controls are switched off at once, before the routine does any waiting.
        DisablePlayerControl();
        StartCoroutine(FailRoutine());
    }

    private IEnumerator FailRoutine()
    {
        if (_label != null) _label.text = _failText;
        SetPanelVisible(_panel != null);

        // хлопок
        if (_santaAnimator != null)
            _santaAnimator.SetTrigger(_clapTriggerHash);

        // звук
        if (_audio != null && _hohoClip != null)
            _audio.PlayOneShot(_hohoClip, _hohoVolume);

        // With the defaults the scene reloads 2 seconds after the failure: 1 s for the clap and 1
        // s of pause, both measured in scaled time.
        yield return new WaitForSeconds(_clapDuration);
        yield return new WaitForSeconds(_waitAfterClap);

        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    private void DisablePlayerControl()
    {
        if (_fpsCharacter != null)
            _fpsCharacter.enabled = false;

        if (_extraControlsToDisable != null)
        {
            foreach (var mb in _extraControlsToDisable)
                if (mb != null) mb.enabled = false;
        }
    }

    private void SetPanelVisible(bool visible)
    {
        if (_panel == null) return;
        _panel.alpha = visible ? 1f : 0f;
        _panel.interactable = visible;
        _panel.blocksRaycasts = visible;
    }

    public bool IsFailRunning => _started;
}

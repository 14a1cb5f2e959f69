/*
 * Cross-fades between a calm and a chase music source, keeping a single instance through the
 * static Instance. Each request stops any running fade and starts FadeRoutine. That routine raises
 * one source to full volume and lowers the other to silence over _fadeDuration seconds, then stops
 * the silenced one.
 */
using System.Collections;
using UnityEngine;

[DisallowMultipleComponent]
public class HorrorMusicController : MonoBehaviour
{
    [Header("Источники музыки")]
    [SerializeField] private AudioSource _calmMusic;   // спокойная музыка
    [SerializeField] private AudioSource _chaseMusic;  // музыка погони

    [Header("Настройки плавного перехода")]
    [SerializeField] private float _fadeDuration = 1f;

    private Coroutine _fadeRoutine;

    public static HorrorMusicController Instance { get; private set; }

    private void Awake()
    {
        // A second controller destroys its whole GameObject, not just this component.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    private void Start()
    {
        // При старте сцены по умолчанию играем спокойную музыку
        PlayCalmMusic();
    }

    public void PlayCalmMusic()
    {
        StartFade(_calmMusic, _chaseMusic);
    }

    public void PlayChaseMusic()
    {
        StartFade(_chaseMusic, _calmMusic);
    }

    public void StopAllMusic()
    {
        if (_fadeRoutine != null)
        {
            StopCoroutine(_fadeRoutine);
        }

        if (_calmMusic != null)
        {
            _calmMusic.Stop();
            _calmMusic.volume = 1f;
        }

        if (_chaseMusic != null)
        {
            _chaseMusic.Stop();
            _chaseMusic.volume = 1f;
        }
    }

    private void StartFade(AudioSource toEnable, AudioSource toDisable)
    {
        // Interrupting a fade leaves volumes partway. The new fade starts from those values, so
        // switching back quickly never jumps in volume.
        if (_fadeRoutine != null)
        {
            StopCoroutine(_fadeRoutine);
        }

        _fadeRoutine = StartCoroutine(FadeRoutine(toEnable, toDisable));
    }

    private IEnumerator FadeRoutine(AudioSource toEnable, AudioSource toDisable)
    {
        if (toEnable == null && toDisable == null)
        {
            yield break;
        }

        float time = 0f;

        // включаем вкл. трек, если выключен
        if (toEnable != null && !toEnable.isPlaying)
        {
            toEnable.Play();
        }

        // Start volumes are read after Play, so a track already playing keeps its current level as
        // the fade's origin. For example, starting from 0.4, the volume reaches 0.7 at t = 0.5.
        float startVolEnable = toEnable != null ? toEnable.volume : 0f;
        float startVolDisable = toDisable != null ? toDisable.volume : 0f;

        // Advances with scaled deltaTime, so the fade pauses while Time.timeScale is zero. A
        // duration of zero skips the loop and sets the final volumes at once.
        while (time < _fadeDuration)
        {
            time += Time.deltaTime;
            float t = Mathf.Clamp01(time / _fadeDuration);

            if (toEnable != null)
            {
                toEnable.volume = Mathf.Lerp(startVolEnable, 1f, t);
            }

            if (toDisable != null)
            {
                toDisable.volume = Mathf.Lerp(startVolDisable, 0f, t);
            }

            yield return null;
        }

        if (toEnable != null)
        {
            toEnable.volume = 1f;
        }

        if (toDisable != null)
        {
            toDisable.volume = 0f;
            toDisable.Stop();
        }

        _fadeRoutine = null;
    }
}

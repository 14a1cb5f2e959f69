/*
 * Runs the ending: disables the player's interactor, fades a CanvasGroup to full opacity (or waits
 * one second if none is set), then reloads the active scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameFlow : MonoBehaviour
{
    [Header("Fade / UI (необязательно)")]
    [SerializeField] private CanvasGroup _fadeCanvas;
    [SerializeField] private float _fadeDuration = 1f;

    private bool _ending;

    public void StartFinalSequence()
    {
        // Guard so that repeated calls start the routine only once per scene instance.
        if (_ending) return;
        _ending = true;

        StartCoroutine(FinalRoutine());
    }

    private IEnumerator FinalRoutine()
    {
        // Блокируем игрока
        var player = Object.FindObjectOfType<PlayerInteractor>();
        if (player != null) player.enabled = false;

        // Простейший fade-out
        if (_fadeCanvas != null)
        {
            float t = 0f;
            while (t < _fadeDuration)
            {
                _fadeCanvas.alpha = Mathf.Lerp(0f, 1f, t / _fadeDuration);
                // Alpha is set before t advances, so the loop's last frame stays below 1; the
                // assignment after the loop makes it fully opaque.
                t += Time.deltaTime;
                yield return null;
            }
            _fadeCanvas.alpha = 1f;
        }
        else
        {
            yield return new WaitForSeconds(1f);
        }

        // Перезапуск уровня
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
}

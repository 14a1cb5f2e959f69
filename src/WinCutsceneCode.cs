/*
 * Runs the win ending. Play removes control, unlocks the cursor, switches to the cutscene camera
 * and starts a coroutine. The coroutine opens a door, shows a silhouette, plays a voice line with
 * subtitles and finally shows the end panel. Missing references are found by type in Awake, and
 * each step skips any object that is missing. Play runs once per instance and is refused when
 * GameState.I exists with LetterPlaced false.
 */
using System.Collections;
using UnityEngine;

[DisallowMultipleComponent]
public class WinCutsceneCode : MonoBehaviour
{
    [Header("Ссылки")]
    [SerializeField] private CinemachinePrioritySwitcher _cam;
    [SerializeField] private SimpleEndPanel _endPanel;

    [Header("Отключение управления")]
    [SerializeField] private FpsCharacter _fps;
    [SerializeField] private MonoBehaviour[] _extraDisable;

    [Header("Дверь (pivot)")]
    [SerializeField] private Transform _doorPivot;
    [SerializeField] private float _openAngleY = 90f;
    [SerializeField] private float _openDuration = 0.8f;

    [Header("Отец (силуэт)")]
    [SerializeField] private GameObject _fatherSilhouette;

    [Header("Голос отца (опционально)")]
    [SerializeField] private AudioSource _voiceSource;
    [SerializeField] private AudioClip _fatherVoice;

    [Header("Субтитры (опционально)")]
    [SerializeField] private CanvasGroup _subPanel;
    [SerializeField] private TMPro.TextMeshProUGUI _subText;

    [TextArea]
    [SerializeField] private string _fatherLine = "Сынок… давай проведём этот Новый год вместе.";

    [Header("Тайминги")]
    [SerializeField] private float _afterDoorOpenDelay = 0.2f;
    [SerializeField] private float _afterLineDelay = 0.8f;
    [SerializeField] private float _fallbackLineTime = 3f;

    private bool _playing;

    private Quaternion _doorClosed;
    private Quaternion _doorOpen;

    private void Awake()
    {
        if (_cam == null) _cam = FindFirstObjectByType<CinemachinePrioritySwitcher>();
        if (_endPanel == null) _endPanel = FindFirstObjectByType<SimpleEndPanel>();
        if (_fps == null) _fps = FindFirstObjectByType<FpsCharacter>();

        if (_fatherSilhouette != null) _fatherSilhouette.SetActive(false);

        if (_doorPivot != null)
        {
            _doorClosed = _doorPivot.localRotation;
            // The closed rotation is captured once. The open pose multiplies the Y turn on the
            // left, so the door rotates about the parent's Y axis from its closed pose.
            _doorOpen = Quaternion.Euler(0f, _openAngleY, 0f) * _doorClosed;
        }

        SetSub(false, "");
    }

    public void Play()
    {
        if (_playing) return;

        // A missing GameState.I lets the cutscene play. When blocked here, _playing stays false,
        // so Play can be called again later.
        if (GameState.I != null && !GameState.I.LetterPlaced)
            return;

        _playing = true;

        DisableControl();
        UnlockCursor();

        if (_cam != null) _cam.SetToCutscene();

        StartCoroutine(Routine());
    }

    private IEnumerator Routine()
    {
        yield return OpenDoor();
        yield return new WaitForSeconds(_afterDoorOpenDelay);

        if (_fatherSilhouette != null) _fatherSilhouette.SetActive(true);

        float waitSeconds = _fallbackLineTime;

        if (_fatherVoice != null && _voiceSource != null)
        {
            _voiceSource.PlayOneShot(_fatherVoice, 1f);
            // The subtitle stays for the longer of the clip and the fallback. A 2 s clip with the
            // default fallback stays 3 s.
            waitSeconds = Mathf.Max(_fallbackLineTime, _fatherVoice.length);
        }

        SetSub(true, _fatherLine);
        yield return new WaitForSeconds(waitSeconds);

        SetSub(false, "");
        yield return new WaitForSeconds(_afterLineDelay);

        if (_endPanel != null) _endPanel.ShowFinal();
    }

    private IEnumerator OpenDoor()
    {
        if (_doorPivot == null) yield break;

        float t = 0f;
        Quaternion from = _doorClosed;
        Quaternion to = _doorOpen;

        // The last frame's factor is clamped to 1, and the final assignment sets the exact end
        // rotation. A zero or negative duration skips the loop and snaps the door open.
        while (t < _openDuration)
        {
            t += Time.deltaTime;
            float k = Mathf.Clamp01(t / _openDuration);
            _doorPivot.localRotation = Quaternion.Slerp(from, to, k);
            yield return null;
        }

        _doorPivot.localRotation = to;
    }

    private void DisableControl()
    {
        // Disabling these components stops their updates, and nothing in this class enables them
        // again.
        if (_fps != null) _fps.enabled = false;

        if (_extraDisable != null)
        {
            foreach (var mb in _extraDisable)
                if (mb != null) mb.enabled = false;
        }
    }

    private void UnlockCursor()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    private void SetSub(bool on, string text)
    {
        if (_subText != null) _subText.text = text;

        if (_subPanel != null)
        {
            _subPanel.alpha = on ? 1f : 0f;
            _subPanel.interactable = false;
            _subPanel.blocksRaycasts = false;
        }
    }
}

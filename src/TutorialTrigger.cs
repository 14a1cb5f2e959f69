/*
 * Shows a hint on a shared label for a fixed time when an object tagged Player enters this
 * trigger, then clears the label.
 */
using System.Collections;
using TMPro;
using UnityEngine;

[DisallowMultipleComponent]
public class TutorialTrigger : MonoBehaviour
{
    [Header("Текст обучения")]
    [TextArea]
    [SerializeField] private string _message = "Нажмите ПРОБЕЛ, чтобы прыгнуть";

    [Header("UI")]
    [SerializeField] private TextMeshProUGUI _targetLabel;

    [Header("Настройки")]
    [SerializeField] private float _showTime = 3f;
    [SerializeField] private bool _onlyOnce = true;

    private bool _used;
    private bool _showing;

    private void Awake()
    {
        if (_targetLabel != null)
            _targetLabel.text = string.Empty;
    }

    private void OnTriggerEnter(Collider other)
    {
        // _used blocks repeats when _onlyOnce is set. _showing blocks re-entry during a running
        // display even when repeats are allowed.
        if (_onlyOnce && _used) return;
        if (_showing) return;
        if (!other.CompareTag("Player")) return;

        _used = true;
        _showing = true;
        StartCoroutine(ShowRoutine());
    }

    private IEnumerator ShowRoutine()
    {
        if (_targetLabel != null)
            _targetLabel.text = _message;

        yield return new WaitForSeconds(_showTime);

        // The label is cleared no matter what, so text written to the same label meanwhile is
        // lost.
        if (_targetLabel != null)
            _targetLabel.text = string.Empty;

        _showing = false;
    }
}

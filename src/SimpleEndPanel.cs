/*
 * Drives two end-of-game UI pieces. One is a line panel, shown and hidden through CanvasGroup
 * alpha for single spoken lines. The other is a final panel, activated as a GameObject together
 * with an exit button and the final text. Awake hides the final panel and button and clears its
 * text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

public class SimpleEndPanel : MonoBehaviour
{
    /// <summary>
    /// FormerlySerializedAs keeps values saved under the old field names when the object loads.
    /// </summary>
    [FormerlySerializedAs("_panel2")]
    [SerializeField] private CanvasGroup _linePanel;
    [FormerlySerializedAs("_text2")]
    [SerializeField] private TextMeshProUGUI _lineText;
    [Header("UI")]
    [SerializeField] private GameObject _panel;      // Canvas (End)
    [SerializeField] private TextMeshProUGUI _text;  // Текст последней реплики/титры
    [SerializeField] private GameObject _exitButton; // Кнопка выхода (скрыта до финала)

    [Header("Финальный текст")]
    [TextArea]
    [SerializeField] private string _finalLine = "Берегите свою семью.\nВсех с наступающим!";

    private void Awake()
    {
        if (_panel != null) _panel.SetActive(false);
        if (_exitButton != null) _exitButton.SetActive(false);
        if (_text != null) _text.text = "";
    }

    public void ShowFatherLine()
    {
        Show("Сынок… давай проведём этот Новый год вместе.");
    }

    public void Show(string line)
    {
        if (_lineText != null)
            _lineText.text = line;

        // Only alpha changes. The line panel's interactable and raycast settings are left as they
        // are.
        if (_linePanel != null)
            _linePanel.alpha = 1f; // показать UI
    }


    public void Hide()
    {
        if (_linePanel != null)
            _linePanel.alpha = 0f; // скрыть UI
    }

    public void ShowFinal()
    {
        if (_panel != null) _panel.SetActive(true);
        if (_exitButton != null) _exitButton.SetActive(true);

        // The cursor is unlocked and shown so the exit button can be clicked.
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        if (_text != null) _text.text = _finalLine;
    }

    // Кнопка Exit
    public void ExitGame()
    {
        Application.Quit();
    }
}

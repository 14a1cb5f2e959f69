/*
 * Shows one configured UI panel at a time, looked up by list index or by id, with an optional
 * delay and optional replacement text. Every show request first cancels any pending delayed show.
 * It then either applies the panel at once or schedules it through a coroutine stored in
 * _activeCoroutine. Applying a panel hides all listed panels, activates the chosen root and sets
 * its text, so only one listed root is active after a successful show.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

[DisallowMultipleComponent]
public class HorrorUIPanelController : MonoBehaviour
{
    [System.Serializable]
    public class PanelConfig
    {
        [Header("ID панели (для удобства)")]
        public string id;

        [Header("Корневой объект панели (Canvas/Panel)")]
        public GameObject panelRoot;

        [Header("Текст на панели (TextMeshProUGUI)")]
        public TextMeshProUGUI text;

        [Header("Текст по умолчанию")]
        [TextArea]
        public string defaultText = "";
    }

    [Header("Список панелей")]
    [SerializeField] private List<PanelConfig> _panels = new List<PanelConfig>();

    [Header("Прятать все панели при старте?")]
    [SerializeField] private bool _hideAllOnStart = true;

    private Coroutine _activeCoroutine;

    private void Start()
    {
        // When disabled, panels keep whatever active state the scene gave them.
        if (_hideAllOnStart)
        {
            HideAll();
        }
    }

    /// <summary>
    /// Спрятать все панели (можно вызвать из event).
    /// </summary>
    public void HideAll()
    {
        foreach (PanelConfig cfg in _panels)
        {
            if (cfg != null && cfg.panelRoot != null)
            {
                cfg.panelRoot.SetActive(false);
            }
        }
    }

    // =========================================================
    // ПУБЛИЧНЫЕ МЕТОДЫ ДЛЯ ИВЕНТОВ (без задержки и с задержкой)
    // =========================================================

    /// <summary>
    /// Показать панель по индексу без задержки (дефолтный текст панели).
    /// </summary>
    public void ShowPanelByIndex(int index)
    {
        // Routes to the full overload with no delay and no custom text, so the default text is
        // shown.
        ShowPanelByIndexWithDelayAndText(index, 0f, null);
    }

    /// <summary>
    /// Показать панель по индексу с задержкой (дефолтный текст панели).
    /// </summary>
    public void ShowPanelByIndexWithDelay(int index, float delaySeconds)
    {
        ShowPanelByIndexWithDelayAndText(index, delaySeconds, null);
    }

    /// <summary>
    /// Показать панель по индексу с задержкой и своим текстом.
    /// </summary>
    public void ShowPanelByIndexWithDelayAndText(int index, float delaySeconds, string customText)
    {
        // Cancels a pending delayed show, so only the latest request takes effect. An immediate
        // show also overrides a scheduled one.
        if (_activeCoroutine != null)
        {
            StopCoroutine(_activeCoroutine);
        }

        // A zero or negative delay applies the panel synchronously within this call instead of
        // waiting.
        if (delaySeconds <= 0f)
        {
            ApplyPanelByIndex(index, customText);
        }
        else
        {
            _activeCoroutine = StartCoroutine(ShowPanelByIndexRoutine(index, delaySeconds, customText));
        }
    }

    /// <summary>
    /// Показать панель по ID без задержки (дефолтный текст панели).
    /// </summary>
    public void ShowPanelById(string id)
    {
        ShowPanelByIdWithDelayAndText(id, 0f, null);
    }

    /// <summary>
    /// Показать панель по ID с задержкой (дефолтный текст панели).
    /// </summary>
    public void ShowPanelByIdWithDelay(string id, float delaySeconds)
    {
        ShowPanelByIdWithDelayAndText(id, delaySeconds, null);
    }

    /// <summary>
    /// Показать панель по ID с задержкой и своим текстом.
    /// </summary>
    public void ShowPanelByIdWithDelayAndText(string id, float delaySeconds, string customText)
    {
        if (_activeCoroutine != null)
        {
            StopCoroutine(_activeCoroutine);
        }

        if (delaySeconds <= 0f)
        {
            ApplyPanelById(id, customText);
        }
        else
        {
            _activeCoroutine = StartCoroutine(ShowPanelByIdRoutine(id, delaySeconds, customText));
        }
    }

    // -----------------------
    // КОРУТИНЫ ДЛЯ ЗАДЕРЖКИ
    // -----------------------

    private System.Collections.IEnumerator ShowPanelByIndexRoutine(int index, float delay, string customText)
    {
        // WaitForSeconds uses scaled time, so a delayed panel will not appear while Time.timeScale
        // is zero.
        yield return new WaitForSeconds(delay);
        ApplyPanelByIndex(index, customText);
        // Cleared so the field only refers to a show that is still waiting.
        _activeCoroutine = null;
    }

    private System.Collections.IEnumerator ShowPanelByIdRoutine(string id, float delay, string customText)
    {
        yield return new WaitForSeconds(delay);
        ApplyPanelById(id, customText);
        _activeCoroutine = null;
    }

    // -----------------------
    // ВНУТРЕННИЕ ФУНКЦИИ
    // -----------------------

    private void ApplyPanelByIndex(int index, string customText)
    {
        // Out-of-range indices, including any index on an empty list, log a warning and change
        // nothing.
        if (index < 0 || index >= _panels.Count)
        {
            Debug.LogWarning($"HorrorUIPanelController: нет панели с индексом {index}");
            return;
        }

        PanelConfig cfg = _panels[index];
        ApplyPanel(cfg, customText);
    }

    private void ApplyPanelById(string id, string customText)
    {
        if (string.IsNullOrEmpty(id))
        {
            Debug.LogWarning("HorrorUIPanelController: пустой id панели");
            return;
        }

        // Matches ids exactly and takes the first matching entry when ids are duplicated. Null
        // entries are skipped.
        PanelConfig cfg = _panels.Find(p => p != null && p.id == id);
        if (cfg == null)
        {
            Debug.LogWarning($"HorrorUIPanelController: панель с id '{id}' не найдена");
            return;
        }

        ApplyPanel(cfg, customText);
    }

    private void ApplyPanel(PanelConfig cfg, string customText)
    {
        // An entry without a root returns before HideAll, so the panel currently shown stays
        // visible.
        if (cfg == null || cfg.panelRoot == null)
        {
            return;
        }

        // Прячем все панели
        HideAll();

        // Включаем нужную панель
        cfg.panelRoot.SetActive(true);

        // Устанавливаем текст
        if (cfg.text != null)
        {
            // Null or empty custom text falls back to the entry's default text, so passing an
            // empty string shows defaultText.
            if (!string.IsNullOrEmpty(customText))
            {
                cfg.text.text = customText;
            }
            else
            {
                cfg.text.text = cfg.defaultText;
            }
        }
    }
}

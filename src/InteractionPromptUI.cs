/*
 * Shows or hides a prompt root with a message. The text updates even without a root, and
 * activation changes only when the state differs.
 */
using UnityEngine;
using TMPro;

public class InteractionPromptUI : MonoBehaviour
{
    [SerializeField] private GameObject _root;
    [SerializeField] private TextMeshProUGUI _text;

    public void Show(string message)
    {
        if (_text != null)
            _text.text = message;

        if (_root != null && !_root.activeSelf)
            _root.SetActive(true);
    }

    public void Hide()
    {
        if (_root != null && _root.activeSelf)
            _root.SetActive(false);
    }
}

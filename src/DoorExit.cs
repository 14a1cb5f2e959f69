/*
 * Exit door that stays shut until GameState reports the letter placed, then disables the linked
 * ToggleObject and plays the win cutscene. When no GameState instance exists, the check is skipped
 * and the door works at once.
 */
using UnityEngine;
using UnityEngine.Serialization;

[DisallowMultipleComponent]
public class DoorExit : MonoBehaviour, IInteractable
{
    [SerializeField] private string _prompt = "Выйти (E)";

    [SerializeField] private WinCutsceneCode _cutscene;
    [FormerlySerializedAs("s")]
    [SerializeField] private ToggleObject _toggleObject;
    public string GetPrompt()
    {
        if (GameState.I != null && !GameState.I.LetterPlaced)
            return "Сначала положи письмо под ёлку";

        return _prompt;
    }

    private void Awake()
    {
        // Falls back to the first WinCutsceneCode found in the scene.
        if (_cutscene == null)
            _cutscene = FindFirstObjectByType<WinCutsceneCode>();
    }
    public void Interact(PlayerInteractor interactor)
    {
        if (GameState.I != null && !GameState.I.LetterPlaced) return;
        _toggleObject.Disable();
        _cutscene?.Play();
    }
}

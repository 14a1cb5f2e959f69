/// <summary>
/// То, с чем игрок может взаимодействовать по E. Пустая подсказка значит, что сейчас делать нечего.
/// </summary>
public interface IInteractable
{
    string GetPrompt();
    void Interact(PlayerInteractor interactor);
}

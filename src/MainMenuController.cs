/*
 * Menu button handlers that load the game scene by name, which must be in the build settings, or
 * quit the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[DisallowMultipleComponent]
public class MainMenuController : MonoBehaviour
{
    [Header("Имя сцены с игрой")]
    [SerializeField] private string _gameSceneName = "Game";

    public void StartGame()
    {
        SceneManager.LoadScene(_gameSceneName);
    }

    public void ExitGame()
    {
        Application.Quit();
    }
}

/*
 * Handles the end screen. PrepareEndScreen pauses the game and frees the cursor, and the button
 * handlers undo that before reloading a scene or quitting.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class EndScreenButtons : MonoBehaviour
{
    [Header("Настройки перезапуска")]
    [Tooltip("Если оставить пустым — перезагрузится текущая активная сцена.")]
    [SerializeField] private string sceneToReload = "";

    public void PrepareEndScreen()
    {
        Time.timeScale = 0f;   // заморозить игру
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }



    public void OnRestartButton()
    {
        // Time.timeScale is global and survives a scene load, so it must be reset here or the
        // reloaded scene would start frozen.
        Time.timeScale = 1f;   // разморозить
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        if (!string.IsNullOrEmpty(sceneToReload))
        {
            SceneManager.LoadScene(sceneToReload);
        }
        else
        {
            // перезагружаем текущую активную сцену
            Scene current = SceneManager.GetActiveScene();
            SceneManager.LoadScene(current.buildIndex);
        }
    }

    public void OnExitButton()
    {
        // Для экзешника
        Time.timeScale = 1f;
        Application.Quit();

    }
}

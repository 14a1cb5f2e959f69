/*
 * Switches between an FPS and a cutscene virtual camera by swapping Cinemachine priorities, since
 * the highest-priority live camera is the one shown. Awake starts in FPS mode.
 */
using Cinemachine;
using UnityEngine;

[DisallowMultipleComponent]
public class CinemachinePrioritySwitcher : MonoBehaviour
{
    [Header("Камеры")]
    [SerializeField] private CinemachineVirtualCamera _fpsCam;     // FPS (High обычно)
    [SerializeField] private CinemachineVirtualCamera _cutsceneCam; // Cutscene (Low обычно)

    [Header("Приоритеты")]
    [SerializeField] private int _fpsPriorityActive = 20;
    [SerializeField] private int _cutscenePriorityInactive;
    [SerializeField] private int _cutscenePriorityActive = 30;

    private void Awake()
    {
        SetToFps();
    }

    public void SetToFps()
    {
        if (_fpsCam != null) _fpsCam.Priority = _fpsPriorityActive;
        if (_cutsceneCam != null) _cutsceneCam.Priority = _cutscenePriorityInactive;
    }

    public void SetToCutscene()
    {
        // The FPS camera drops to the inactive cutscene value. With defaults it goes from 20 to 0
        // while the cutscene camera gets 30.
        if (_fpsCam != null) _fpsCam.Priority = _cutscenePriorityInactive;
        if (_cutsceneCam != null) _cutsceneCam.Priority = _cutscenePriorityActive;
    }
}

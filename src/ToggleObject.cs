using UnityEngine;

/// <summary>
/// Универсальный включатель/выключатель объекта.
/// Повесь на любой GameObject и сошлись _target на нужный объект.
/// 
/// Если _target не назначен, методы ничего не делают.
/// Вызывается методами Enable/Disable — цепляется к OnItemPicked, OnTaskComplete и т.п.
/// </summary>
[DisallowMultipleComponent]
public class ToggleObject : MonoBehaviour
{
    [Header("Какой объект включать / выключать")]
    [SerializeField] private GameObject _target;
    [Header("Поведение")]
    [SerializeField] private bool _disableOnStart = false;

    private void Start()
    {
        if (_disableOnStart) Disable();
    }

    /// <summary>
    /// Enable, Disable and Toggle do nothing when _target is unassigned.
    /// </summary>
    public void Enable()
    {
        if (_target != null)
            _target.SetActive(true);
    }

    public void Disable()
    {
        if (_target != null)
            _target.SetActive(false);
    }

    /// <summary>
    /// Uses activeSelf, so toggling works even when a parent object is inactive.
    /// </summary>
    public void Toggle()
    {
        if (_target != null)
            _target.SetActive(!_target.activeSelf);
    }
}

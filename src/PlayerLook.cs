using UnityEngine;

/// <summary>
/// Mouse look: "Mouse X" turns the body, "Mouse Y" tilts the camera within the pitch limits.
/// </summary>
[DisallowMultipleComponent]
public class PlayerLook : MonoBehaviour
{
    [Header("Ссылки")]
    [SerializeField] private Transform _cameraTransform;

    [Header("Чувствительность мыши")]
    [SerializeField] private float _sensitivity = 1f;

    [Header("Ограничение наклона")]
    [SerializeField] private float _minPitch = -80f;
    [SerializeField] private float _maxPitch = 80f;

    private float _pitch;

    private void Start()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    private void Update()
    {
        float yaw = Input.GetAxis("Mouse X") * _sensitivity;
        float pitch = Input.GetAxis("Mouse Y") * _sensitivity;

        transform.rotation = transform.rotation * Quaternion.Euler(0f, yaw, 0f);

        // Mouse up looks up, which is a negative rotation around X.
        _pitch = Mathf.Clamp(_pitch - pitch, _minPitch, _maxPitch);
        if (_cameraTransform != null)
            _cameraTransform.localRotation = Quaternion.Euler(_pitch, 0f, 0f);
    }
}

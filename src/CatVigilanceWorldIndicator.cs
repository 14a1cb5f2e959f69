/*
 * Shows a world-space gauge above a vigilance zone. Each LateUpdate it moves to the zone's
 * position plus an offset, turns to face along the camera's forward direction, and sets fill and
 * visibility from the zone's vigilance. While enabled it also listens to the zone's
 * OnVigilanceChanged, so the gauge reacts in the same frame the zone raises it.
 */
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class CatVigilanceWorldIndicator : MonoBehaviour
{
    [Header("Связь")]
    [SerializeField] private CatVigilanceZone _zone;

    [Header("В мире")]
    [SerializeField] private Vector3 _offset = new Vector3(0f, 0.9f, 0f);

    [Header("UI")]
    [SerializeField] private CanvasGroup _cg;
    [SerializeField] private Image _fill;
    [SerializeField] private Transform _cameraTransform;

    [Header("Порог показа")]
    [SerializeField] private float _showWhenAbove = 0.01f; // показывать, когда реально началась зона/бдительность

    private void Awake()
    {
        if (_zone == null) _zone = GetComponentInParent<CatVigilanceZone>();
        if (_cg == null) _cg = GetComponentInChildren<CanvasGroup>();
        if (_cameraTransform == null && Camera.main != null)
            _cameraTransform = Camera.main.transform;

        SetVisible(false);
        SetFill(0f);
    }

    private void OnEnable()
    {
        // Subscribing and unsubscribing with the enabled state means a disabled gauge gets no
        // events. This relies on _zone being found in Awake, which runs before the first OnEnable.
        if (_zone != null)
            _zone.OnVigilanceChanged += OnVigilance;
    }

    private void OnDisable()
    {
        if (_zone != null)
            _zone.OnVigilanceChanged -= OnVigilance;
    }

    private void LateUpdate()
    {
        if (_zone == null) return;

        transform.position = _zone.transform.position + _offset;

        if (_cameraTransform != null)
            transform.LookAt(transform.position + _cameraTransform.forward);

        // показываем только когда игрок в зоне и бдительность > порога
        bool shouldShow = _zone.IsPlayerInside && _zone.Vigilance01 > _showWhenAbove;
        // With the default threshold of 0.01, a vigilance of 0.005 stays hidden even with the
        // player inside.
        SetVisible(shouldShow);
        SetFill(_zone.Vigilance01);
    }

    private void OnVigilance(float v01)
    {
        // для мгновенного UI отклика
        bool shouldShow = _zone != null && _zone.IsPlayerInside && v01 > _showWhenAbove;
        SetVisible(shouldShow);
        SetFill(v01);
    }

    private void SetFill(float v01)
    {
        if (_fill != null)
            _fill.fillAmount = Mathf.Clamp01(v01);
    }

    private void SetVisible(bool v)
    {
        if (_cg == null) return;
        // Visibility uses alpha only. The object stays active and never takes input or raycasts.
        _cg.alpha = v ? 1f : 0f;
        _cg.interactable = false;
        _cg.blocksRaycasts = false;
    }
}

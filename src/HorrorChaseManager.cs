/*
 * Runs a chase in which a NavMeshAgent follows the player. StartChase enables the agent and loops
 * chase music, and Update steers the agent toward the player each frame while widening the camera
 * FOV. The chase ends through StopChase, either when the distance reaches the lose range or when
 * another script calls it, or through a catch within the catch range. The _isChasing and
 * _playerCaught flags gate these methods. Once the player is caught, that flag is never cleared
 * here, so later StartChase calls do nothing.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

[DisallowMultipleComponent]
public class HorrorChaseManager : MonoBehaviour
{
    [Header("Ссылки")]
    [SerializeField] private Transform _player;
    [SerializeField] private Transform _chaser;          // существо, которое преследует
    [SerializeField] private NavMeshAgent _agent;
    [SerializeField] private MonsterAudio _monsterAudio;
    [Header("Музыка погони")]
    [SerializeField] private AudioSource _chaseAudio;    // AudioSource с музыкой погони
    [SerializeField] private AudioClip _chaseLoop;       // опциональный лупающийся клип

    [Header("Камера")]
    [SerializeField] private Camera _camera;
    [SerializeField] private float _normalFov = 60f;
    [SerializeField] private float _chaseFov = 75f;
    [SerializeField] private float _fovLerpSpeed = 5f;

    [Header("Дистанции")]
    [SerializeField] private float _catchDistance = 1.5f; // дистанция "поймал игрока"
    [SerializeField] private float _loseDistance = 40f;   // дистанция "отстал"

    [Header("События")]
    public UnityEvent OnChaseStarted;
    public UnityEvent OnChaseStopped;
    public UnityEvent OnPlayerCaught;

    [Header("Отладка / Гизмосы")]
    [SerializeField] private bool _drawGizmos = true;

    private bool _isChasing = false;
    private bool _playerCaught = false;

    public bool IsChasing => _isChasing;

    private void Awake()
    {
        if (_camera == null)
        {
            _camera = Camera.main;
        }

        if (_agent == null && _chaser != null)
        {
            _agent = _chaser.GetComponent<NavMeshAgent>();
        }

        if (_agent != null)
        {
            _agent.enabled = false; // пока не преследуем — не двигаемся
        }
    }

    private void Update()
    {
        // Камера немного расширяется, когда начинается погоня
        if (!_isChasing || _playerCaught)
        {
            // While idle or after a catch, FOV eases back toward normal. Lerp with a factor of
            // speed times deltaTime closes a fraction of the gap each frame, e.g. 5 × 0.016 ≈ 8%
            // at 60 FPS.
            if (_camera != null)
            {
                _camera.fieldOfView = Mathf.Lerp(
                    _camera.fieldOfView,
                    _normalFov,
                    _fovLerpSpeed * Time.deltaTime
                );
            }
            return;
        }

        if (_player == null || _chaser == null || _agent == null)
        {
            return;
        }

        // The destination is refreshed every frame so the agent tracks a moving player.
        _agent.SetDestination(_player.position);

        // Straight-line distance between the two transforms, not the path length the agent must
        // travel.
        float dist = Vector3.Distance(_player.position, _chaser.position);

        // FOV стремится к chaseFov
        if (_camera != null)
        {
            _camera.fieldOfView = Mathf.Lerp(
                _camera.fieldOfView,
                _chaseFov,
                _fovLerpSpeed * Time.deltaTime
            );
        }

        // Catch is checked before loss, so if the lose distance is set at or below the catch
        // distance, a catch always wins.
        if (dist <= _catchDistance)
        {
            PlayerCaughtInternal();
            return;
        }

        if (dist >= _loseDistance)
        {
            StopChase();
        }
    }

    /// <summary>
    /// Запустить погоню (ивент / другой скрипт может вызвать).
    /// </summary>
    public void StartChase()
    {
        // Ignored while already chasing or after a catch, so repeated triggers do not restart the
        // music or events.
        if (_isChasing || _playerCaught)
        {
            return;
        }

        _isChasing = true;

        if (_agent != null)
        {
            _agent.enabled = true;
        }

        if (_chaseAudio != null)
        {
            _chaseAudio.loop = true;   // лупаем музыку
            if (_chaseLoop != null)
            {
                _chaseAudio.clip = _chaseLoop;
            }
            _chaseAudio.Play(); // играем
        }

        OnChaseStarted?.Invoke();
    }
    /// <summary>
    /// The roar plays immediately, while the chase itself begins only after the delay, counted in
    /// scaled time.
    /// </summary>
    public void StartChaseDelayed(float delay)
    {
        StartCoroutine(StartChaseDelayedRoutine(delay));
        _monsterAudio.PlayChaseRoar();
    }

    private System.Collections.IEnumerator StartChaseDelayedRoutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        StartChase();
    }


    /// <summary>
    /// Принудительно остановить погоню (например, ивент окончен).
    /// </summary>
    public void StopChase()
    {
        // Only an active chase can be stopped, so OnChaseStopped fires once per chase. It does not
        // fire after a catch, because the catch already clears _isChasing.
        if (!_isChasing)
        {
            return;
        }

        _isChasing = false;

        if (_agent != null)
        {
            _agent.ResetPath();
            _agent.enabled = false;
        }

        if (_chaseAudio != null)
        {
            _chaseAudio.Stop();
        }

        OnChaseStopped?.Invoke();
    }

    /// <summary>
    /// Можно вызывать из другого скрипта, если монстр "физически" коснулся игрока.
    /// </summary>
    public void PlayerCaught()
    {
        PlayerCaughtInternal();
    }

    private void PlayerCaughtInternal()
    {
        if (_playerCaught)
        {
            return;
        }

        // Sets both flags so Update switches to restoring the FOV and no further chase can start.
        // OnChaseStopped is not raised on this path.
        _playerCaught = true;
        _isChasing = false;

        if (_agent != null)
        {
            _agent.ResetPath();
            _agent.enabled = false;
        }

        if (_chaseAudio != null)
        {
            _chaseAudio.Stop();
        }

        OnPlayerCaught?.Invoke();
    }

    private void OnDrawGizmos()
    {
        if (!_drawGizmos || _chaser == null)
        {
            return;
        }

        // Сфера поимки
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(_chaser.position, _catchDistance);

        // Сфера дистанции, когда монстр "теряет" игрока
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(_chaser.position, _loseDistance);
    }
}

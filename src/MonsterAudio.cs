/*
 * Plays monster roars through the AudioSource on the same GameObject. PlayOneShot lets roars
 * overlap other sounds on that source, and an unassigned clip is skipped silently.
 */
using UnityEngine;

public class MonsterAudio : MonoBehaviour
{
    [Header("Звуки монстра")]
    [SerializeField] private AudioClip _transformRoar;
    [SerializeField] private AudioClip _chaseRoar;

    private AudioSource _source;

    private void Awake()
    {
        _source = GetComponent<AudioSource>();
    }

    public void PlayTransformRoar()
    {
        if (_transformRoar != null)
        {
            _source.PlayOneShot(_transformRoar);
        }
    }

    public void PlayChaseRoar()
    {
        if (_chaseRoar != null)
        {
            _source.PlayOneShot(_chaseRoar);
        }
    }
}

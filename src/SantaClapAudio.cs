/*
 * Plays a clap clip once through an AudioSource, taken from this GameObject if unassigned.
 * PlayClapSound does nothing without both source and clip.
 */
using UnityEngine;

public class SantaClapAudio : MonoBehaviour
{
    [SerializeField] private AudioSource _audio;
    [SerializeField] private AudioClip _clapClip;
    [SerializeField] private float _volume = 1f;

    private void Awake()
    {
        if (_audio == null)
        {
            _audio = GetComponent<AudioSource>();
        }
    }

    public void PlayClapSound()
    {
        if (_audio != null && _clapClip != null)
        {
            _audio.PlayOneShot(_clapClip, _volume);
        }
    }
}

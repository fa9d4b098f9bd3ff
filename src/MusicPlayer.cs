/*
 * Keeps one music object alive across scene loads and plays random clips from Resources/Music,
 * named 1 to 10. Each clip schedules the next one when its length has elapsed.
 */
using UnityEngine;
using System.Collections;

public class MusicPlayer : MonoBehaviour
{
    public AudioSource audio_source;
    private AudioClip audio_clipm;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        audio_source.volume = PlayerPrefs.GetFloat("music_volume");
        NextTrack();
    }

    private IEnumerator NextTrackI(float t)
    {
        yield return new WaitForSeconds(t);
        NextTrack();
    }

    private void NextTrack()
    {
        audio_clipm = (AudioClip)Resources.Load("Music/" + Random.Range(1, 11));
        audio_source.clip = audio_clipm;
        audio_source.Play();
        StartCoroutine(NextTrackI(audio_clipm.length));
    }
}

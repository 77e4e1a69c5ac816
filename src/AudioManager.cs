using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persists across scene loads and plays the game's sound effects by clip name.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;
    public List<AudioClip> clips;
    public AudioSource source;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void PlayClip(string clipName)
    {
        source.PlayOneShot(clips.Find(c => c.name == clipName));
    }
}

using UnityEngine;

/// <summary>
/// Plays the clip of a given name, unless the sound setting stored under Data.key_sound is 0.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;
    public AudioSource audioSource;
    public AudioClip[] clips;

    void Awake()
    {
        instance = this;
    }

    public static void PlaySound(string name)
    {
        if (PlayerPrefs.GetInt(Data.key_sound, 1) == 0)
        {
            return;
        }
        for (int i = 0; i < instance.clips.Length; i++)
        {
            if (instance.clips[i].name == name)
            {
                instance.audioSource.PlayOneShot(instance.clips[i]);
                return;
            }
        }
    }
}

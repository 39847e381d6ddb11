/*
 * Plays a sound effect by name: Awake stores the newest instance in a static field, and PlaySFX
 * plays the first matching Sound through audioSource or logs the name it could not find.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;

    public Sound[] sounds;
    public AudioSource audioSource;

    private void Awake()
    {
        instance = this;
    }

    public void PlaySFX(string name)
    {
        foreach (Sound sound in sounds)
        {
            if (sound.name == name)
            {
                audioSource.PlayOneShot(sound.clip);
                return;
            }
        }
        Debug.Log($"AudioManager: no sound named {name}");
    }
}

/*
 * Serializable pairing of a name with an audio clip.
 */
using UnityEngine;

[System.Serializable]
public class Sound
{
    public string name;
    public AudioClip clip;
}

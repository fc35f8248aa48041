/*
 * Sound-effect player kept across scene loads, where the first instance survives and duplicates
 * destroy their object. The static soundOff flag mutes it every frame, and ChangeSound replaces
 * the clip and plays it, cutting off any sound already playing.
 */
using UnityEngine;

public class Sound : MonoBehaviour
{
    public static Sound sound;
    public static bool soundOff;
    public AudioSource Audio;
    public AudioClip Lapdo;
    private void Awake()
    {
        if (sound != null)
        {
            Destroy(gameObject);
        }
        else
        {
            sound = this;
            DontDestroyOnLoad(this);
        }
        Audio = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        if (soundOff)
        {
            Audio.mute = true;
        }
        else
        {
            Audio.mute = false;
        }
    }

    public void ChangeSound(AudioClip Sound)
    {
        Audio.clip = Sound;
        Audio.Play();
    }

}

/*
 * Background music player kept across scene loads, where the first instance survives and later
 * copies destroy their own object. The static musicOff flag is checked every frame to mute or
 * unmute it, and ChangeMusicBG swaps the clip and plays it from the start.
 */
using UnityEngine;

public class Music : MonoBehaviour
{
    public static Music music;
    public AudioSource Audio;
    public AudioClip MusicBg;
    public static bool musicOff;

    private void Awake()
    {
        if (music != null)
        {
            Destroy(gameObject);
        }
        else
        {
            music = this;
            DontDestroyOnLoad(this);
        }
        Audio = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        if (musicOff)
        {
            Audio.mute = true;
        }
        else
        {
            Audio.mute = false;
        }
    }

    public void ChangeMusicBG(AudioClip Music)
    {
        Audio.clip = Music;
        Audio.Play();
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays named music tracks on one AudioSource and named sound sets (a random clip of the set) on
/// another. Unknown names play nothing.
/// </summary>
public class MusicMaster : MonoBehaviour
{
    [Serializable]
    public class ClipSet
    {
        public string name;
        public List<AudioClip> clips;
    }

    public static MusicMaster Instance;

    public AudioSource musicSource;
    public AudioSource soundSource;
    public List<ClipSet> music;
    public List<ClipSet> sounds;

    private string playing;

    /// <summary>
    /// Set in the constructor, as CampainMaster does, so Instance exists before any Awake.
    /// </summary>
    public MusicMaster()
    {
        Instance = this;
    }

    /// <summary>
    /// A track that is already playing is not restarted.
    /// </summary>
    public void Play(string track)
    {
        if (playing == track && musicSource.isPlaying)
        {
            return;
        }
        AudioClip clip = Pick(music, track);
        if (clip == null)
        {
            return;
        }
        playing = track;
        musicSource.clip = clip;
        musicSource.loop = true;
        musicSource.Play();
    }

    public void PlaySet(string set, float volume = 1f)
    {
        AudioClip clip = Pick(sounds, set);
        if (clip != null)
        {
            soundSource.PlayOneShot(clip, volume);
        }
    }

    private static AudioClip Pick(List<ClipSet> sets, string name)
    {
        ClipSet set = sets.Find(x => x.name == name);
        if (set == null)
        {
            return null;
        }
        return set.clips[UnityEngine.Random.Range(0, set.clips.Count)];
    }
}

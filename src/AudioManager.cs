/*
 * Plays looping music and one-shot sound effects through two AudioSource components on this
 * object, and keeps the volumes and mute flags in PlayerPrefs. Awake picks the two sources and
 * applies the stored volumes. It also starts a coroutine that empties a shared list of recently
 * played sound names every 50 ms, and Shot checks that list to drop repeats of one sound within
 * that window. PlayMusic looks up a named clip and runs CrossFade, which fades the current clip
 * down and the new one up, scaled by both musicVolume and music_volume_max.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

[RequireComponent( typeof( AudioListener ) )]
[RequireComponent( typeof( AudioSource ) )]
public class AudioManager : SingletonMonoBehaviour<AudioManager>
{
    [Serializable]
    public class MusicTrack
    {
        public string name;
        public AudioClip track;
    }

    [Serializable]
    public class Sound
    {
        public string name;
        public List<AudioClip> clips = new List<AudioClip>();
    }

    /// <summary>
    /// Awake fills these from the first and second AudioSource on this object, so the object needs
    /// at least two.
    /// </summary>
    AudioSource music;
    AudioSource sfx;
    public List<MusicTrack> tracks = new List<MusicTrack>();
    public List<Sound> sounds = new List<Sound>();

    public float musicVolume
    {
        get
        {
            return PlayerPrefs.HasKey( "Music Volume" ) ? PlayerPrefs.GetFloat( "Music Volume" ) : .5f;
        }
        set
        {
            PlayerPrefs.SetFloat( "Music Volume", value );
        }
    }

    public float sfxVolume
    {
        get
        {
            return PlayerPrefs.HasKey( "SFX Volume" ) ? PlayerPrefs.GetFloat( "SFX Volume" ) : 1f;
        }
        set
        {
            PlayerPrefs.SetFloat( "SFX Volume", value );
        }
    }

    /// <summary>
    /// Shared by all instances; it holds the names played since the last clear, so each name sounds
    /// at most once per window.
    /// </summary>
    static List<string> mixBuffer = new List<string>();
    static float mixBufferClearDelay = 0.05f; //50ms = 20 sound / second

    /// <summary>
    /// Multiplies musicVolume in every music volume write, so if it is left at 0 the music is
    /// silent.
    /// </summary>
    public float music_volume_max;

    public bool muteMusic = false;
    public bool muteSound = false;

    internal string currentTrack;

    Sound GetSoundByName(string name)
    {
        return sounds.Find( x => x.name == name );
    }

    void Awake()
    {
        AudioSource[] sources = GetComponents<AudioSource>();
        music = sources[0];
        sfx = sources[1];

        // Writing each getter's value back stores the default (0.5 for music, 1 for SFX) on first
        // run, so the keys exist afterwards.
        sfxVolume = sfxVolume;
        musicVolume = musicVolume;
        ChangeMusicVolume(musicVolume);
        ChangeSFXVolume(sfxVolume);

        StartCoroutine( MixBufferRoutine() );

        // GetInt returns 0 for a missing key, so both flags default to unmuted.
        muteMusic = PlayerPrefs.GetInt("MuteMusic") == 1 ? true : false;
        muteSound = PlayerPrefs.GetInt("MuteSound") == 1 ? true : false;
    }

    IEnumerator MixBufferRoutine()
    {
        float time = 0;
        while( true ) {
            time += Time.unscaledDeltaTime;
            yield return 0;
            // The check runs after the yield, so a clear happens on the first frame whose total
            // reaches 0.05 unscaled seconds; at 30 fps that is every second frame.
            if( time >= AudioManager.mixBufferClearDelay ) {
                mixBuffer.Clear();
                time = 0;
            }
        }
    }

    public void StopMusic()
    {
        music.Stop();
    }

    public void PlayMusic()
    {
        music.Play();
    }

    public void PlayMusic( string trackName )
    {
        // An empty name keeps currentTrack, so MuteMusicButton can stop the music with "" and
        // later resume the same track.
        if (trackName != string.Empty)
        {
            currentTrack = trackName;
        }    
        AudioClip track = null;
        // If no name matches, track stays null and CrossFade stops the music; if names are
        // duplicated, the last match wins.
        foreach (MusicTrack item in tracks )
        {
            if( item.name == trackName ) track = item.track;
        }
        StartCoroutine(Instance.CrossFade(track));
    }

    IEnumerator CrossFade( AudioClip to )
    {
        float fadeTime = .3f;
        float delay = fadeTime;
        // The fade-out only runs when a clip is loaded. Volume starts at fadeTime × target and
        // falls toward 0 over 0.3 unscaled seconds; for example, musicVolume 0.5 and
        // music_volume_max 1 give 0.3 × 0.5 × 1 = 0.15.
        if( music.clip != null ) {
            while( delay > 0 ) {
                music.volume = delay * musicVolume * music_volume_max;
                delay -= Time.unscaledDeltaTime;
                yield return 0;
            }
        }

        music.clip = to;
        // Muted or empty requests stop here after the clip has been swapped, so unmuting replays
        // currentTrack through PlayMusic.
        if( to == null || muteMusic) {
            music.Stop();
            yield break;
        }

        delay = 0;
        if( !music.isPlaying ) music.Play();
        // Volume climbs from 0 while delay rises to 0.3, and the line after the loop sets the full
        // target.
        while( delay < fadeTime ) {
            music.volume = delay * musicVolume * music_volume_max;
            delay += Time.unscaledDeltaTime;
            yield return 0;
        }
        music.volume = musicVolume * music_volume_max;
    }

    public void Shot(string clip)
    {
        Sound sound = Instance.GetSoundByName(clip);
        // Unknown names, names already in the buffer and calls made while sound is muted are
        // ignored; only the first clip of a Sound is ever played.
        if( sound != null && !mixBuffer.Contains( clip ) && !muteSound ) {
            // A Sound with no clips returns here, before its name enters the buffer.
            if( sound.clips.Count == 0 ) return;
            mixBuffer.Add( clip );
            Instance.sfx.PlayOneShot( sound.clips[0] );
        }
    }

    public void MuteMusicButton()
    {
        muteMusic = !muteMusic;

        PlayerPrefs.SetInt("MuteMusic", muteMusic ? 1 : 0);
        PlayerPrefs.Save();
        // Muting passes "" to fade the music out, and unmuting restarts currentTrack.
        PlayMusic(muteMusic ? "" : currentTrack);
    }
    public void MuteSoundButton()
    {
        muteSound = !muteSound;

        PlayerPrefs.SetInt("MuteSound", muteSound ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void ChangeMusicVolume(float v)
    {
        musicVolume = v;
        music.volume = musicVolume * music_volume_max;
    }

    public void ChangeSFXVolume(float v)
    {
        sfxVolume = v;
        sfx.volume = sfxVolume;
    }
}

/*
 * Pools AudioSource components on this object and routes sound effects and one music playlist
 * through the mixer groups. GetSource takes a source from the pool, or adds a new one, and tracks
 * SFX sources in playingSources or loopingSources. PlayClipAndReturn polls each source until it
 * stops and is not paused, then ReturnSourceToPool resets it and puts it back. The playlist uses
 * its own source and coroutine, which StopPlayList fades out and releases. The shared
 * isBusyStoppingAudioSources flag holds back new playlists and repeated stop calls until an
 * earlier stop has finished fading.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;

public class AudioManager : Singleton<AudioManager>, IInitCallBack
{
    /// <summary>
    /// Number of AudioSource components that LoadAudioSourcePool adds up front; the pool still
    /// grows past this when GetSource finds it empty.
    /// </summary>
    public int InitialPoolSize;

    public enum SourceType
    {
        Music,
        SFX
    }

    public List<AudioSource>     audioSourcePool         = new List<AudioSource>();
    public List<AudioSource>     playingSources          = new List<AudioSource>();
    public List<AudioSource>     loopingSources          = new List<AudioSource>();
    /// <summary>
    /// Paused sources are held here so the polling loops keep waiting on them instead of treating a
    /// paused source (isPlaying false) as finished.
    /// </summary>
    List<AudioSource>            pausedStateList         = new List<AudioSource>();
    public AudioMixer            masterMixer;
    public AudioMixerGroup       musicGroup;
    public AudioMixerGroup       soundEffectsGroup;

    float fadeOutDuration           = 0.25f;
    float fadeInDuration            = 1.00f;
    /// <summary>
    /// Set while a stop is in progress; PlayListOfAudioClips waits on it, and StopAllAudio and
    /// StopMusic skip the stop and call back at once while it is set.
    /// </summary>
    bool isBusyStoppingAudioSources = false;
    bool isPlayingMusic             = false;

    Coroutine playlistCoroutine;
    AudioSource playListSource;


    string audioPath = "Audio/Effects/";
    /// <summary>
    /// A failed Resources.Load is cached as null under its name, so later requests for that name
    /// return null without loading again.
    /// </summary>
    Dictionary<string, AudioClip> soundCache = new Dictionary<string, AudioClip>();

    /// <summary>
    /// The pool is built before anything can play, and the mixer is set from saved preferences
    /// before the caller continues.
    /// </summary>
    public void Init(System.Action callBack)
    {
        LoadAudioSourcePool();
        InitSoundVolumes();

        callBack();
        InitComplete();
    }

    private void InitComplete()
    {
        SplashScreen.UnRegisterSingleton(gameObject);
    }

    void InitSoundVolumes()
    {
        float musicVol  = PlayerPrefs.GetFloat("MusicVolume", 0.00f);
        float sfxVol    = PlayerPrefs.GetFloat("SFXVolume", 0.00f);

        // A saved value of -25 is written as -80 instead, the lowest level of a Unity mixer; any
        // other value is passed through as it is, so with nothing saved the mixer gets 0.
        masterMixer.SetFloat("musicVol" , musicVol == -25f ? -80f : musicVol);
        masterMixer.SetFloat("sfxVol"   , sfxVol == -25f ? -80f : sfxVol);

        // The toggle overrides both channels through the master parameter: 1 (the default) sets 0,
        // and any other value sets -80.
        int masterAudioToggle = PlayerPrefs.GetInt("MasterAudioToggle", 1);
        if (masterAudioToggle == 1)
            masterMixer.SetFloat("masterVol", 0.0f);
        else
            masterMixer.SetFloat("masterVol", -80.0f);
    }

    /// <summary>
    /// Returns null for a null clip; otherwise returns the tracked source so the caller can later
    /// pass it to StopAudioSource.
    /// </summary>
    public AudioSource PlayAudioClip(AudioClip clip, float volume = 1f, bool isLoop = false, bool isFadeIn = false, LeanTweenType fadeType = LeanTweenType.linear)
    {
        AudioSource source = null;

        if (clip != null)
        {
            // Looping clips go to loopingSources and all others to playingSources.
            source        = GetSource(SourceType.SFX, isLoop);
            source.loop   = isLoop;
            source.clip   = clip;
            if (!isFadeIn)
            {
                source.volume = volume;
            }
            else
            {
                source.volume = 0f;
                // The fade runs from 0 up to the requested volume over fadeInDuration (1 second),
                // while playback starts straight away.
                LeanTween.value(gameObject, (float val) =>
                {
                    source.volume   = val;
                }, source.volume, volume, fadeInDuration)
                    .setEase(fadeType);
            }
            StartCoroutine(PlayClipAndReturn(source));
        }

        return source;
    }

    /// <summary>
    /// A null list does nothing. Any current playlist is faded out first, and the new one starts
    /// only in the stop callback.
    /// </summary>
    public void PlayPlayList(List<AudioClip> clips, float volume = 0.75f, bool isLoop = true, bool isRandom = false)
    {
        if (clips != null)
        {
            // Raised before the stop so that a PlayListOfAudioClips started in the meantime waits
            // until this stop completes.
            isBusyStoppingAudioSources = true;
            StopPlayList(() =>
                         {
                             isBusyStoppingAudioSources = false;
                             // The new music source is taken from the pool here, after the old one
                             // has been returned.
                             if (playlistCoroutine == null) // else a later request's playlist has started
                                 playlistCoroutine = StartCoroutine(PlayListOfAudioClips(clips, playListSource = GetSource(SourceType.Music, false), volume, isLoop, isRandom));
                         });
        }
    }

    public AudioSource PlayAudioClip(string clipName,
                                     float volume                           = 1f, 
                                     bool isLoop                            = false, 
                                     bool isFadeIn                          = false, 
                                     LeanTweenType fadeType                 = LeanTweenType.linear)
    {
        AudioClip clip          = null;

        // Clip names are relative to audioPath, so "Hit" loads "Audio/Effects/Hit".
        if (!soundCache.ContainsKey(clipName))
        {
            clip                = Resources.Load<AudioClip>(audioPath + clipName);
            soundCache.Add(clipName, clip);
        }
        else
        {
            clip = soundCache[clipName];
        }

        if (clip != null)
            return PlayAudioClip(clip, volume, isLoop, isFadeIn, fadeType);

        return null;
    }

    /// <summary>
    /// Plays a source the caller owns through the SFX group. ReturnSourceToPool only accepts
    /// sources on this object, so a source from elsewhere is never added to the pool.
    /// </summary>
    public void PlayAudioSource(AudioSource s)
    {
        if (s != null && s.clip != null)
        {
            ConnectSourceToGroup(s, SourceType.SFX);
            s.Play();
            StartCoroutine(PlayClipAndReturn(s));
        }
    }

    /// <summary>
    /// Only sources tracked as playing or looping SFX are faded. The music source and pooled
    /// sources are ignored.
    /// </summary>
    public void StopAudioSource(AudioSource s, float fadeDuration = 0.5f)
    {
        if (s != null && playingSources.Contains(s))
        {
            FadeOutSourceAndStop(s, fadeDuration);
        }
        else if (s != null && loopingSources.Contains(s))
        {
            FadeOutSourceAndStop(s, fadeDuration);
        }
    }

    /// <summary>
    /// Stops the playlist first, then fades every SFX source. Their PlayClipAndReturn loops return
    /// them to the pool once they stop.
    /// </summary>
    public void StopAllAudio(System.Action callback)
    {
        if (!isBusyStoppingAudioSources)
        {
            isBusyStoppingAudioSources = true;
            StopPlayList(()=>
            {
                for (int i = 0; i < playingSources.Count; i++)
                {
                    FadeOutSourceAndStop(playingSources[i], fadeOutDuration);
                }

                for (int i = 0; i < loopingSources.Count; i++)
                {
                    FadeOutSourceAndStop(loopingSources[i], fadeOutDuration);
                }
                // The busy flag stays set for fadeOutDuration plus 1 second (1.25 s) before the
                // callback runs.
                StartCoroutine(WaitForAllAudioToBeStopped(callback));
            });
        }
        else
        {
            callback();
        }
    }

    public void StopMusic(System.Action callback)
    {
        if (!isBusyStoppingAudioSources)
        {
            isBusyStoppingAudioSources = true;
            StopPlayList(()=> 
            { 
                isBusyStoppingAudioSources = false; 
                callback();
            });
        }
        else
        {
            callback();
        }
    }

    /// <summary>
    /// Sources are paused and recorded in pausedStateList so that their polling coroutines keep
    /// waiting.
    /// </summary>
    public void PauseAllAudio()
    {
        for (int i = 0; i < playingSources.Count; i++)
        {
            playingSources[i].Pause();
            if (!pausedStateList.Contains(playingSources[i]))
                pausedStateList.Add(playingSources[i]);
        }

        for (int i = 0; i < loopingSources.Count; i++)
        {
            loopingSources[i].Pause();
            if (!pausedStateList.Contains(loopingSources[i]))
                pausedStateList.Add(loopingSources[i]);
        }

        // The music source is not in either SFX list, so it is handled on its own, and only while
        // it is actually playing.
        if (playListSource != null && playListSource.isPlaying)
        {
            playListSource.Pause();
            pausedStateList.Add(playListSource);
        }
    }

    /// <summary>
    /// Every tracked source is unpaused, and its entry is removed so the polling loops can again
    /// finish when it ends.
    /// </summary>
    public void ResumeAllAudio()
    {
        for (int i = 0; i < playingSources.Count; i++)
        {
            playingSources[i].UnPause();
            if (pausedStateList.Contains(playingSources[i]))
                pausedStateList.Remove(playingSources[i]);
        }

        for (int i = 0; i < loopingSources.Count; i++)
        {
            loopingSources[i].UnPause();
            if (pausedStateList.Contains(loopingSources[i]))
                pausedStateList.Remove(loopingSources[i]);
        }

        if (playListSource != null)
        {
            playListSource.UnPause();
            if (pausedStateList.Contains(playListSource))
                pausedStateList.Remove(playListSource);
        }
    }

    /// <summary>
    /// A paused music source reports isPlaying false, so this returns false while music is paused.
    /// </summary>
    public bool IsMusicPlaying()
    {
        if (playListSource != null && playListSource.isPlaying)
            return true;

        return false;
    }

    /// <summary>
    /// The callback runs only after the 0.25 s fade has finished, or at once when there is no
    /// playlist source.
    /// </summary>
    private void StopPlayList(System.Action callback)
    {
        try
        {
            if (playlistCoroutine != null)
                StopCoroutine(playlistCoroutine);
        }
        catch {}

        // Clearing the handle lets the callback in PlayPlayList start a new playlist.
        playlistCoroutine = null;

        if (playListSource != null)
        {
            // The field is cleared before the fade so that a new playlist can take a fresh source
            // while the old one is still fading.
            AudioSource s = playListSource;
            playListSource = null;
            LeanTween.value(gameObject, ( float val ) =>
            {
                s.volume = val;
            }, s.volume, 0f, fadeOutDuration).setOnComplete(()=>
            {
                s.Stop();
                ReturnSourceToPool(s);
                callback();
            });
        }
        else
        {
            callback();
        }
    }

    private bool GetPauseStateOf(AudioSource s)
    {
        if (pausedStateList.Contains(s))
            return true;

        return false;
    }

    /// <summary>
    /// Clips play one after another on a single non-looping source. With loop set and a non-empty
    /// list, the sequence repeats until StopPlayList stops the coroutine.
    /// </summary>
    IEnumerator PlayListOfAudioClips(List<AudioClip> clips, AudioSource s, float volume, bool loop, bool isRandom)
    {
        // If there's still audio busy stopping in the system, we wont play..
        while (isBusyStoppingAudioSources)
            yield return null;

        s.loop          = false;
        s.volume        = volume;

        if (isRandom)
            RandomizePlaylist(clips);
        
        do
        {
            for (int i = 0; i < clips.Count; i++)
            {
                s.clip = clips[i];
                s.Play();

                // The end of a clip is checked once a second, so up to a second of silence can
                // pass before the next clip starts.
                while (s.isPlaying || GetPauseStateOf(s))
                    yield return new WaitForSeconds(1f);
            }
        } while (loop && clips.Count > 0);
    }

    /// <summary>
    /// The wait is longer than fadeOutDuration so that the SFX fade-outs have completed before the
    /// flag is cleared.
    /// </summary>
    IEnumerator WaitForAllAudioToBeStopped(System.Action callback)
    {
        yield return new WaitForSeconds(fadeOutDuration + 1f);
        isBusyStoppingAudioSources = false;
        callback();
    }

    /// <summary>
    /// Only stops the source; returning it to the pool is left to its PlayClipAndReturn loop.
    /// </summary>
    void FadeOutSourceAndStop(AudioSource s, float fadeDuration)
    {
        LeanTween.value(gameObject, (float val) =>
        {
            s.volume    = val;
        }, s.volume, 0f, fadeDuration).setOnComplete(()=>
        {
            s.Stop();
        });
    }

    void RandomizePlaylist(List<AudioClip> clips)
    {
        clips = VELTEREL_Utilities.ShuffleList<AudioClip>(clips);
    }

    /// <summary>
    /// Takes the last pooled source so that removing it never shifts the list. Music sources are
    /// not added to either tracking list.
    /// </summary>
    AudioSource GetSource(SourceType type, bool isLoop)
    {
        AudioSource source      = null;

        // If the AudioSource pool is available
        if (audioSourcePool.Count > 0)
        {
            source              = audioSourcePool[audioSourcePool.Count - 1];
            
            // Remove it from the pool
            audioSourcePool.RemoveAt(audioSourcePool.Count - 1);
        }
        else
        {
            // Create a new Audio Source component
            source                                  = gameObject.AddComponent<AudioSource>();
        }

        if (type == SourceType.SFX)
        {
            if (isLoop)
                loopingSources.Add(source);
            else
                playingSources.Add(source);
        }

        ConnectSourceToGroup(source, type);
        return source;
    }

    /// <summary>
    /// Any other SourceType leaves the source's output group unchanged.
    /// </summary>
    void ConnectSourceToGroup(AudioSource source, SourceType type)
    {
        switch (type)
        {
            case SourceType.Music   : source.outputAudioMixerGroup = musicGroup;
                break;
            case SourceType.SFX     : source.outputAudioMixerGroup = soundEffectsGroup;
                break;
        }
    }

    void LoadAudioSourcePool()
    {
        // Create a series of audio sources
        for (int i = 0; i < InitialPoolSize; i++)
        {
            // Add this AS to the pool
            AudioSource source      = gameObject.AddComponent<AudioSource>();
            audioSourcePool.Add(source);
        }
    }

    void ReturnSourceToPool(AudioSource s)
    {
        // Accepts only sources on this object that are not already pooled, so calling it twice for
        // the same source adds it once.
        if (s != null && s.gameObject == gameObject && !audioSourcePool.Contains(s))
        {
            // Reset Object
            s.clip      = null;
            s.pitch     = 1;
            s.loop      = false;
            s.Stop();

            // Return it to the pool
            audioSourcePool.Add(s);

            // A source is removed from the tracking lists here, after its reset, so
            // StopAudioSource ignores it from then on.
            if (playingSources.Contains(s))
                playingSources.Remove(s);
            else if (loopingSources.Contains(s))
                loopingSources.Remove(s);
        }
    }

    /// <summary>
    /// Play restarts the source, then the source is polled every half second until it has stopped
    /// and is not paused.
    /// </summary>
    IEnumerator PlayClipAndReturn(AudioSource s)
    {
        s.Play();

        while (s.isPlaying || GetPauseStateOf(s))
            yield return new WaitForSeconds(0.5f);

        ReturnSourceToPool(s);
    }
}

using UnityEngine;
using System.Collections;

/// <summary>
/// One pooled sfx source. instanceID names its current play, and userCount is the number of callers
/// sharing that play. The source is only stopped once userCount drops back to zero.
/// </summary>
public class SoundInstance
{
    public int instanceID;
    public int userCount;
    public bool paused; //set by PauseSound, so the source is not handed to another sound while it waits to resume
    public AudioSource audioSource;
}

public class AudioManager : MonoBehaviour
{
    float musicVolume = 1.0f;
    AudioListener listener;
    AudioSource[] musicSources; //array to hold 2 sources, one for the current track, one for the next track to be transitioned to
    int currentMusicSource; //index of music audio source holding the current track
    int nextMusicSource; //index of music audio source that the NEXT track should be assigned to
    AudioClip[] musicSequence; //list of music tracks that constitute the currently playing sequence
    int musicSequenceIndex; //track in music sequence currently being played
    bool loopMusicSequence; //true if music sequence should constantly loop
    string musicSequenceName = string.Empty; //name of currently playing sequence. Empty string means no sequence is playing,
    int crossfadeCount; //number of crossfades started; an older crossfade stops once a newer one has started

    SoundInstance[] sfxInstances; //avaliable sfx sources to use for a request. Allocated in advance
    const int initialSfxCount = 8;
    static int sfxInstanceCounter = 0; // Unique id for the requesting system

    AudioSource groupBonusSource; //AudioSource to play group bonus sound on. One shot sound.

    bool applicationPaused; //bool set when app loses focus. When regaining focus on android maintaining the timesamples is not important.

    enum MusicPlayState {
        STOPPED,
        PAUSED,
        PLAYING,
        PLAYING_INTRO
    }
    MusicPlayState musicPlayState;

    void Awake()
    {
        //create the listener
        listener = gameObject.AddComponent<AudioListener>();
        listener.velocityUpdateMode = AudioVelocityUpdateMode.Fixed;

        //create SFX audiosource pool
        sfxInstances = new SoundInstance[initialSfxCount];
        // The pool stays at this fixed size. When every source is busy or reserved, PlaySound
        // drops the request and returns -1.
        for(int i = 0; i < sfxInstances.Length; ++i)
        {
            GameObject audioChild = new GameObject("SFX_Source");
            audioChild.transform.parent = transform;
            sfxInstances[i] = new SoundInstance();
            sfxInstances[i].audioSource = audioChild.AddComponent<AudioSource>();
        }

        GameObject groupSFXChild = new GameObject("GroupSFX_Source");
        groupSFXChild.transform.parent = transform;
        groupBonusSource = groupSFXChild.AddComponent<AudioSource>();

        //music sources
        musicSources = new AudioSource[2];
        for (int i = 0; i < musicSources.Length; ++i)
        {
            GameObject audioChild = new GameObject("Music_Source");
            audioChild.transform.parent = transform;
            musicSources[i] = audioChild.AddComponent<AudioSource>();
        }

        //start assigning music tracks to first source
        currentMusicSource = 0;

        // Both indices start at 0, so the first track is assigned to source 0. Once a track is
        // playing, nextMusicSource alternates between 0 and 1.
        nextMusicSource = 0;

        //music is off by default
        musicPlayState = MusicPlayState.STOPPED;

        // The child sources survive scene loads with the manager, so OnLevelWasLoaded resets their
        // state instead of recreating them.
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        // One stored audio flag drives both sfx and music.
        Mute(!Managers.Profile.Settings_GetAudio());
    }

    void OnDisable()
    {
        //stop groupsfx
        if(groupBonusSource != null)
        {
            groupBonusSource.Stop();
            groupBonusSource.clip = null;
        }

        //stop sfx
        for (int i = 0; i < sfxInstances.Length; ++i)
        {
            if(sfxInstances[i].audioSource != null)
            {
                sfxInstances[i].audioSource.Stop();
                sfxInstances[i].audioSource.clip = null;
            }
            // userCount is cleared even when the source is gone. A paused instance with users
            // would otherwise stay out of the free pool.
            sfxInstances[i].userCount = 0;
        }
    }

    void OnLevelWasLoaded()
    {
        //some sounds i.e voice lines should never play over scene load, so we stop them here.
        for (int i = 0; i < musicSources.Length; ++i)
        {
            musicSources[i].pitch = 1.0f;
            musicSources[i].volume = 1.0f;
        }

        // Later crossfades fade towards musicVolume, so it is reset together with the sources.
        // Otherwise they would return to a level set in the previous scene.
        musicVolume = 1;

        for (int i = 0; i < sfxInstances.Length; ++i)
        {
            sfxInstances[i].audioSource.Stop();
            // With userCount at 0 a paused instance counts as free again in PlaySound, even though
            // its paused flag is still set.
            sfxInstances[i].userCount = 0;
        }

        groupBonusSource.Stop();
    }

    void OnApplicationPause(bool paused)
    {
        // While this is set, Update does not advance the music sequence, because the source also
        // reports not playing in the background.
        applicationPaused = paused;
    }

    void Update()
    {
        //mp3 files when looping seem to end abruptly just before the real end, so check for change in timesamples to handle looping music, and detect when music has ended
        bool checkForMusicEnd = false;
        // A reading of 0 covers a looped clip wrapping to its start, as well as a cleared or
        // stopped source.
        if (musicSources[currentMusicSource].timeSamples == 0)
        {
            checkForMusicEnd = true;
        }

        //handle mp3 format looping issues
        if(musicPlayState != MusicPlayState.STOPPED && musicPlayState != MusicPlayState.PAUSED &&  musicSources[currentMusicSource].isPlaying == false)
        {
            checkForMusicEnd = true;
        }

        if (checkForMusicEnd)
        {
            //if the music hasn't manually been stopped, or paused
            if (!applicationPaused && musicPlayState != MusicPlayState.STOPPED && musicPlayState != MusicPlayState.PAUSED)
            {
                // PlayMusic clears musicSequence. When a single track ends, the state therefore
                // becomes STOPPED instead of moving to a next track.
                if (musicSequence == null)
                {
                    //nothing is playing...
                    musicPlayState = MusicPlayState.STOPPED;
                    return;
                }
                //if we're playing the intro, switch our state to PLAYING
                if (musicPlayState == MusicPlayState.PLAYING_INTRO)
                {
                    musicPlayState = MusicPlayState.PLAYING;
                }
                //if we're playing the sequence, move on to its next track
                if (musicPlayState == MusicPlayState.PLAYING)
                {
                    musicSequenceIndex++;
                    // Example with 3 tracks: after index 2 ends, the index becomes 3. It wraps to
                    // 0 when looping, otherwise the music stops.
                    if (musicSequenceIndex >= musicSequence.Length)
                    {
                        if (loopMusicSequence)
                        {
                            musicSequenceIndex = 0;
                        }
                        else
                        {
                            musicPlayState = MusicPlayState.STOPPED;
                            return;
                        }
                    }
                    // Sequence tracks switch with no crossfade. The fade loop is skipped and the
                    // final step sets the volumes at once.
                    PlayMusicTrack(musicSequence[musicSequenceIndex], false, 0.0f);
                }
            }
        }
    }

    public void Mute(bool pMute)
    {
        Settings.Audio.sfxEnabled = !pMute;
        // Muting sets sfx volume to 0, and sfxEnabled false also makes PlaySound return -1.
        Managers.Audio.SetSfxVolume(Settings.Audio.sfxEnabled ? Settings.Audio.sfxVolume : 0);

        Settings.Audio.musicEnabled = !pMute;
        Managers.Audio.MuteMusicSources(!Settings.Audio.musicEnabled);

        // Save the audio setting
        Managers.Profile.Settings_SetAudio(Settings.Audio.sfxEnabled);
    }

    public void SetMusicVolume(float volume)
    {
        musicVolume = volume;
        for (int i = 0; i < musicSources.Length; ++i)
        {
            musicSources[i].volume = musicVolume;
        }
    }

    public void MuteMusicSources(bool mute)
    {
        for (int i = 0; i < musicSources.Length; ++i)
        {
            musicSources[i].mute = mute;
        }
    }

    public void PlayMusic(AudioClip musicClip)
    {
        PlayMusic(musicClip, true, 0);
    }

    public void PlayMusic(AudioClip musicClip, bool loop)
    {
        PlayMusic(musicClip, loop, 0.0f);
    }

    public void PlayMusic(AudioClip musicClip, bool loop, float crossfadeTime)
    {
        // Clearing the sequence keeps Update from advancing to a sequence track once this clip
        // ends.
        musicSequenceName = string.Empty;
        musicSequence = null;
        PlayMusicTrack(musicClip, loop, crossfadeTime);
    }

    public void PlayMusicSequence(string sequenceName, AudioClip introClip, AudioClip[] musicClips, bool loopMusicClips, float crossfadeTime, bool randomTime)
    {
        // A call with the name that is already playing does nothing, so repeated calls do not
        // restart the music.
        if (musicSequenceName != sequenceName)
        {
            musicSequenceName = sequenceName;
            musicSequence = musicClips;
            loopMusicSequence = loopMusicClips;
            if (introClip != null)
            {
                musicPlayState = MusicPlayState.PLAYING_INTRO;
                PlayMusicTrack(introClip, false, crossfadeTime);
                // Set to -1 so that Update's increment moves to index 0 when the intro ends.
                musicSequenceIndex = -1;
            }
            else
            {
                musicSequenceIndex = 0;
                if (randomTime)
                {
                    // The int overload excludes the maximum, so the index is in 0..Length-1. With
                    // no intro, musicClips must not be empty.
                    musicSequenceIndex = Random.Range(0, musicClips.Length);
                }
                AudioClip clip = musicClips[musicSequenceIndex];
                PlayMusicTrack(clip, false, crossfadeTime);
                musicPlayState = MusicPlayState.PLAYING;
            }

            // set random start time if this is set
            if (randomTime)
            {
                // The range is 1..samples-1, so the start is never 0, which Update would read as
                // the end. With an intro, this seeks within the intro clip.
                int randTime = Random.Range(1, musicSources[currentMusicSource].clip.samples);
                musicSources[currentMusicSource].timeSamples = randTime;
            }
        }
    }

    public void StopMusic(float fadeOutTime)
    {
        musicSequenceName = string.Empty;
        musicSequence = null;
        // -1 matches no source, so every source fades to 0 and is then stopped and cleared.
        StartCoroutine(CrossfadeMusicTracks(-1, fadeOutTime));
        musicPlayState = MusicPlayState.STOPPED;
    }

    void PlayMusicTrack(AudioClip musicClip, bool loop, float crossfadeTime)
    {
        // If the clip is already on a source, including one fading out, that source is reused and
        // faded back up.
        int musicSourceIndex = AssignClipToMusicSource(musicClip, loop);
        StartCoroutine(CrossfadeMusicTracks(musicSourceIndex, crossfadeTime));

        //this audio source is now the current music source, so the next call to PlayMusic will assign a
        //different audio source
        currentMusicSource = musicSourceIndex;

        //the track after this one will be assigned to the audio source currently playing the previous track
        nextMusicSource = (currentMusicSource + 1) % musicSources.Length;

        // HACK - windows phone does not actually use the timesamples variable. As a fix we set a
        //        non-zero value to ensure checkForMusicEnd is always false, because this is
        //        checking for a change in the variable.
        musicSources[currentMusicSource].timeSamples = 1;
    }

    IEnumerator CrossfadeMusicTracks(int musicSourceIndex, float crossfadeDuration)
    {
        // This is a token for the fade. Once a newer crossfade has started, this one ends without
        // its final step, so it cannot stop the source the newer fade is using.
        int crossfade = ++crossfadeCount;
        float crossfadeTimer = 0.0f;
        // The fade starts from the current volumes, so an interrupted fade continues from where it
        // was. Example: a source at 0.4 fading to 1.0 is at 0.7 halfway through.
        float[] initialVolumes = new float[musicSources.Length];
        for (int i = 0; i < musicSources.Length; ++i)
        {
            initialVolumes[i] = musicSources[i].volume;
        }

        //start playing the new track as we crossfade to it
        if (musicSourceIndex >= 0 && musicSourceIndex < musicSources.Length)
        {
            musicSources[musicSourceIndex].Play();
        }

        while (crossfadeTimer < crossfadeDuration)
        {
            //fade up the new music track, while fading down any others (if we were already playing one)
            for (int i = 0; i < musicSources.Length; ++i)
            {
                if (i == musicSourceIndex)
                {
                    musicSources[i].volume = Mathf.Lerp(initialVolumes[i], musicVolume, crossfadeTimer / crossfadeDuration);
                }
                else
                {
                    musicSources[i].volume = Mathf.Lerp(initialVolumes[i], 0.0f, crossfadeTimer / crossfadeDuration);
                }
            }

            crossfadeTimer += Time.deltaTime;
            yield return null;
            if (crossfade != crossfadeCount)
            {
                yield break;
            }
        }

        // The timer overshoots, so the final volumes are set exactly. Faded-out sources lose their
        // clip so AssignClipToMusicSource no longer matches them.
        for (int i = 0; i < musicSources.Length; ++i)
        {
            if (i == musicSourceIndex)
            {
                musicSources[i].volume = musicVolume;
            }
            else
            {
                musicSources[i].volume = 0.0f;
                musicSources[i].clip = null;
                musicSources[i].Stop();
            }
        }
    }

    int AssignClipToMusicSource(AudioClip musicClip, bool loop)
    {
        // A source that already holds this clip is reused, and only its loop flag changes.
        for (int i = 0; i < musicSources.Length; ++i)
        {
            if (musicSources[i].clip == musicClip)
            {
                musicSources[i].loop = loop;
                return i;
            }
        }

        //not yet played, so send to next source, and switch which source is set up for future clips
        musicSources[nextMusicSource].clip = musicClip;
        musicSources[nextMusicSource].loop = loop;

        return nextMusicSource;
    }

    public void SetSfxVolume(float newSfxVolume)
    {
        for(int i = 0; i < sfxInstances.Length; ++i)
        {
            sfxInstances[i].audioSource.volume = newSfxVolume;
        }
        groupBonusSource.volume = newSfxVolume;
    }

    public void PlaySoundDelay(AudioClip soundClip, float delay)
    {
        StartCoroutine(DoPlaySoundDelay(soundClip, delay));
    }

    IEnumerator DoPlaySoundDelay(AudioClip soundClip, float delay)
    {
        // sfxEnabled is checked by PlaySound when the delay ends, not when the sound is queued.
        yield return new WaitForSeconds(delay);
        PlaySound(soundClip);
    }

    public int PlaySound(AudioClip soundClip)
    {
        return PlaySound(soundClip, false, false);
    }

    public int PlaySound(AudioClip soundClip, bool shareInstance)
    {
        return PlaySound(soundClip, shareInstance, false);
    }

    //sounds should be assigned using the sound instance provided
    //audio source can be assigned the clip, and then told to play the sound 
    
    public int PlaySound(AudioClip soundClip, bool shareInstance, bool loop)
    {
        // -1 means no sound. PauseSound, ResumeSound and StopSound ignore it.
        if(Settings.Audio.sfxEnabled == false)
        {
            return -1;
        }
        SoundInstance freeInstance = null;
        for (int i = 0; i < sfxInstances.Length; ++i)
        {
            // Sharing only joins a play of the same clip that is still playing. Each share adds a
            // user, so the caller must call StopSound once per share.
            if (shareInstance && sfxInstances[i].audioSource.clip == soundClip && sfxInstances[i].audioSource.isPlaying)
            {
                sfxInstances[i].userCount++;
                return sfxInstances[i].instanceID;
            }
            // A source is free when it is not playing and not paused with users. When several are
            // free, the last one scanned is taken.
            if (!sfxInstances[i].audioSource.isPlaying && !(sfxInstances[i].paused && sfxInstances[i].userCount > 0))
            {
                freeInstance = sfxInstances[i];
            }
        }

        if (freeInstance == null)
        {
            // No free source, so the sound is dropped
            return -1;
        }

        // IDs keep increasing, so an ID held from an earlier use of this source no longer matches
        // it.
        freeInstance.instanceID = sfxInstanceCounter;
        ++sfxInstanceCounter;
        freeInstance.userCount = 1;
        // A reused source may still carry paused from a previous play.
        freeInstance.paused = false;
        freeInstance.audioSource.clip = soundClip;
        freeInstance.audioSource.loop = loop;
        freeInstance.audioSource.Play();
        return freeInstance.instanceID;
    }

    public void PauseSound(int instanceID)
    {
        if (instanceID == -1)
        {
            return;
        }
        for (int i = 0; i < sfxInstances.Length; ++i)
        {
            if (sfxInstances[i].instanceID == instanceID)
            {
                sfxInstances[i].audioSource.Pause();
                // The user count is kept, so the paused source stays reserved until it is resumed
                // or stopped.
                sfxInstances[i].paused = true;
            }
        }
    }

    public void ResumeSound(int instanceID)
    {
        if (instanceID == -1)
        {
            return;
        }
        for (int i = 0; i < sfxInstances.Length; ++i)
        {
            if (sfxInstances[i].instanceID == instanceID)
            {
                sfxInstances[i].audioSource.Play();
                sfxInstances[i].paused = false;
            }
        }
    }

    int GetNumPlayingInstances(AudioClip clip)
    {
        int count = 0;
        for (int i = 0; i < sfxInstances.Length; ++i)
        {
            if (sfxInstances[i].audioSource.clip == clip && sfxInstances[i].audioSource.isPlaying)
            {
                ++count;
            }
        }
        return count;
    }

    public void StopSound(int instanceID)
    {
        if (instanceID == -1)
        {
            return;
        }
        for (int i = 0; i < sfxInstances.Length; ++i)
        {
            if (sfxInstances[i].instanceID == instanceID && sfxInstances[i].audioSource != null)
            {
                // The source stops only when the last user has called StopSound, so the other
                // sharers keep hearing it.
                --sfxInstances[i].userCount;
                if (sfxInstances[i].userCount == 0)
                {
                    sfxInstances[i].audioSource.Stop();
                }
            }
        }
    }
    
    /// <summary>
    /// Play the group bonus sound
    /// This sound is only played on one instance at a time, so if it's already playing, we ignore it
    /// </summary>
    /// <param name="sound">Sound.</param>
    public void PlayGroupingBonusSound(AudioClip sound, float delay)
    {
        if(Settings.Audio.sfxEnabled == false)
        {
            return;
        }
        StartCoroutine(DoPlayGroupingBonusSound(sound, delay));
    }
    
    /// <summary>
    /// Actually play sound on group bonus source
    /// This function add some very short delay to try to force the unity engine to handle ordering in the audio thread, so the sound effects are more orderly.
    /// </summary>
    /// <returns>The play groupng bonus sound.</returns>
    /// <param name="sound">Sound.</param>
    IEnumerator DoPlayGroupingBonusSound(AudioClip sound, float delay)
    {
        yield return new WaitForSeconds(delay);
        // The check happens after the delay, so a request that arrives while the sound is playing
        // is dropped.
        if (groupBonusSource.isPlaying == false)
        {
            groupBonusSource.clip = sound;
            groupBonusSource.Play();
        }
    }
}

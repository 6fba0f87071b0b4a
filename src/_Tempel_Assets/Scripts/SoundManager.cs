/*
 * Plays music and sound effects for the whole game through one Instance that persists across scene
 * loads. Music goes through a single looping AudioSource on a kept Music object, while each sound
 * effect gets a temporary GameObject with its own 3D AudioSource that is destroyed after its
 * clip's length. Clips are looked up by enum in the inspector-filled arrays, each plays at the
 * global volume times its indVolume, and canPlaySound rate-limits the hold and step sounds using
 * the last play times kept in timerDict.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance;
    public enum Music
    {
        dungeon1,
        dungeon2,
        boss
    }
    public enum Sound
    {
        laser,
        enemyLaser,
        doorClose,
        doorOpen,
        door,
        hold,
        blink,
        hit,
        dying,
        playerHit,
        step1,
        step2,
        metalStep1,
        buttonHover,
        buttonClick,
        batonSwing,
        heal,
        explosion,
        newGun
    }
    [System.Serializable]
    public class SoundAudioClip
    {
        public Sound sound;
        public AudioClip clip;
        /// <summary>
        /// Per-clip factor multiplied by the global volume, e.g. volume 0.5 and indVolume 0.8 play
        /// at 0.4.
        /// </summary>
        public float indVolume;
    }
    [System.Serializable]
    public class MusicAudioClip
    {
        public Music music;
        public AudioClip clip;
        public float indVolume;
    }
    public SoundAudioClip[] soundArray;
    public MusicAudioClip[] musicArray;
    public float volume;
    private float pitch;
    public float Pitch
    {
        get { return pitch; }
        // Setting Pitch changes the running music at once, but sound effects read pitch only when
        // they are created.
        set { pitch = value; if (musicSource != null) { musicSource.pitch = value; } }
    }
    private Dictionary<Sound, float> timerDict;
    private GameObject musicPlayer;
    private AudioSource musicSource;
    private MusicAudioClip musicSAC;

    public void playMusic(Music music)
    {
        // Recreates the music object and source if they were destroyed after Awake.
        if (musicPlayer == null)
        {
            musicPlayer = new GameObject("Music");
            musicSource = musicPlayer.AddComponent<AudioSource>();
        }
        musicSAC = getSAC(music);
        musicSource.clip = musicSAC.clip;
        musicSource.volume = volume * musicSAC.indVolume;
        musicSource.loop = true;
        musicSource.Play();
        
    }
    public void setVolume(float newVolume) // Set volume of music
    {
        volume = newVolume;
        // Before any playMusic call there is no clip to scale, so only the stored volume changes.
        if (musicSAC != null)
        {
            musicSource.volume = newVolume * musicSAC.indVolume;
        }
    }
    public void pauseMusic() // Pause music
    {
        // These use musicSource, which Awake creates.
        musicSource.Pause();
    }
    public void unpauseMusic() // Unpause music
    {
        musicSource.UnPause();
    }
    public void stopMusic() // Stop music
    {
        musicSource.Stop();
    }
    public void playSound(Sound sound, Vector2 position) // Play audiosound at position
    {
        if (!canPlaySound(sound))
        {
            return;
        }
        //creates empty game object, attatches audio source, then plays it
        GameObject soundGameObject = new GameObject("Sound");
        soundGameObject.transform.position = position;
        AudioSource audioSource = soundGameObject.AddComponent<AudioSource>();
        SoundAudioClip sac = getSAC(sound);
        audioSource.clip = sac.clip;
        audioSource.maxDistance = 100f;
        // Full 3D blend with linear rolloff to 100 units and no Doppler shift.
        audioSource.spatialBlend = 1f;
        audioSource.rolloffMode = AudioRolloffMode.Linear;
        audioSource.dopplerLevel = 0f;
        audioSource.volume = volume * sac.indVolume;
        audioSource.pitch = pitch;
        if (sound == Sound.hold)
        {
            // Started before Play; StartCoroutine runs the coroutine up to its first yield at
            // once, so the source is already almost silent when playback begins.
            StartCoroutine(decreaseVolume(audioSource));
        }

        audioSource.Play();
        
        Destroy(soundGameObject, audioSource.clip.length); // Once sound is done playing, we can delete this object
    }
    private IEnumerator decreaseVolume(AudioSource source)
    {
        if(source == null)
        {
            yield break;
        }
        float length = source.clip.length;
        // Fades in over length*40 frames and out over length*20 frames, counted in frames rather
        // than seconds; e.g. a 0.5-second clip at volume 0.8 rises by 0.04 for 20 frames, then
        // falls by 0.08 for 10 frames.
        float increaseAmount = source.volume / (length * 40);
        float decreaseAmount = source.volume / (length * 20);
        source.volume = 0;
        for (int i=0; i<length*40;i++)
        {
            source.volume += increaseAmount;
            yield return null;
        }
        for (int i = 0; i < length * 20; i++)
        {
            source.volume -= decreaseAmount;
            yield return null;
        }
    }

    public void playSound(Sound sound) // Play audiosound at no specific position
    {
        if (!canPlaySound(sound))
        {
            return;
        }
        //creates empty game object, attatches audio source, then plays it
        GameObject soundGameObject = new GameObject("Sound");
        AudioSource audioSource = soundGameObject.AddComponent<AudioSource>();
        SoundAudioClip sac = getSAC(sound);
        audioSource.clip = sac.clip;
        audioSource.maxDistance = 100f;
        audioSource.spatialBlend = 1f;
        audioSource.rolloffMode = AudioRolloffMode.Linear;
        audioSource.dopplerLevel = 0f;
        audioSource.volume = volume * sac.indVolume;
        audioSource.pitch = pitch;
        if (sound == Sound.hold)
        {
            StartCoroutine(decreaseVolume(audioSource));
        }
        audioSource.Play();
        Destroy(soundGameObject, audioSource.clip.length); // Once sound is done playing, we can delete this object
    }
    //Ensures sound is not played too often
    private bool canPlaySound(Sound sound)
    {
        bool doesPlay = true;
        // Only hold, step1 and step2 are limited; every other sound, metalStep1 included, always
        // plays.
        switch (sound)
        {
            case Sound.hold:
                doesPlay = checkDict(sound, 0.3f);
                break;
            case Sound.step1:
                // The step delay is 1 / (speed * deltaTime) seconds, so it shortens as speed or
                // frame time grows; e.g. speed 5 at deltaTime 0.02 gives 10.
                doesPlay = checkDict(sound, 1 / (LevelInfo.Instance.getPlayerSpeed() * Time.deltaTime));
                break;
            case Sound.step2:
                doesPlay = checkDict(sound, 1 / (LevelInfo.Instance.getPlayerSpeed() * Time.deltaTime));
                break;
        }
        return doesPlay;
    }
    //Ensures sound is not played too often
    private bool checkDict(Sound sound, float timeDelay) 
    {
        // A sound with no entry is refused; entries start at 0, so the first play is allowed once
        // Time.time passes the delay, and each allowed play stores the current time.
        if (timerDict.ContainsKey(sound))
        {
            if (timerDict[sound] + timeDelay < Time.time)
            {
                timerDict[sound] = Time.time;
                return true;
            }
            return false;
        }
        return false;
    }
    private SoundAudioClip getSAC(Sound sound) // Gets AudioClip from array of sounds
    {
        // Returns the first matching entry; on a miss it logs and returns null, which callers
        // dereference, so every sound or music played needs an entry.
        foreach(SoundAudioClip sac in soundArray)
        {
            if (sac.sound == sound)
            {
                return sac;
            }
        }
        Debug.LogError("Sound " + sound + " was not found.");
        return null;
    }
    private MusicAudioClip getSAC(Music music) // Gets AudioClip from array of music
    {
        foreach (MusicAudioClip mac in musicArray)
        {
            if (mac.music == music)
            {
                return mac;
            }
        }
        Debug.LogError("Music " + music + " was not found.");
        return null;
    }
    private void Awake()
    {
        // A later manager destroys its own GameObject, leaving the first one in charge.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this);
            timerDict = new Dictionary<Sound, float>();
            timerDict[Sound.hold] = 0f;
            timerDict[Sound.step1] = 0f;
            timerDict[Sound.step2] = 0f;
            timerDict[Sound.metalStep1] = 0f;
            pitch = 1f;
            musicPlayer = new GameObject("Music");
            musicSource = musicPlayer.AddComponent<AudioSource>();
            DontDestroyOnLoad(musicPlayer);
        } else if (Instance != this)
        {
            Destroy(this.gameObject);
        }
    }
}

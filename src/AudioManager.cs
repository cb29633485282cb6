/*
 * Plays the game's sounds from clips loaded once under Resources/Music, keyed by clip name. The
 * object survives scene loads and holds four AudioSources with separate roles: looping background
 * music, one-shot effects, a timer sound and looping game music. Init builds them and is guarded,
 * so IsPlayBgAudio can call it again safely. The volume methods act either on one role's source or
 * on every AudioSource on the object.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioManager : MonoSingleton<AudioManager>
{
    /// <summary>
    /// 存储声音字典
    /// </summary>
    Dictionary<string, AudioClip> soundDictionary;
    /// <summary>
    /// 背景音乐播放源
    /// </summary>
    private AudioSource[] audioSources;
    public AudioSource bgAudioSources;
    private AudioSource effectAudioSources;
    private AudioSource timeAudioSources;
    private AudioSource gameAudioSources;
    public bool isPlay = true;
    void Awake()
    {
        // Kept across scene loads so music continues between scenes.
        DontDestroyOnLoad(gameObject);
        Init();
    }
    private void Init()
    {
        // A set background source marks Init as done, so repeat calls return without adding more
        // sources.
        if (bgAudioSources)
            return;
        LoadAudio();
        bgAudioSources = gameObject.AddComponent<AudioSource>();
        effectAudioSources = gameObject.AddComponent<AudioSource>();
        timeAudioSources = gameObject.AddComponent<AudioSource>();
        gameAudioSources = gameObject.AddComponent<AudioSource>();
        // The role fields are reassigned from the first four entries that GetComponents returns,
        // while audioSources keeps every AudioSource on the object for the all-source volume
        // loops.
        audioSources = gameObject.GetComponents<AudioSource>();
        bgAudioSources = audioSources[0];
        bgAudioSources.playOnAwake = false;
        bgAudioSources.loop = true;
        effectAudioSources = audioSources[1];
        effectAudioSources.playOnAwake = false;
        effectAudioSources.loop = false;
        timeAudioSources = audioSources[2];
        timeAudioSources.playOnAwake = false;
        timeAudioSources.loop = false;
        gameAudioSources = audioSources[3];
        gameAudioSources.playOnAwake = false;
        gameAudioSources.loop = true;
    }
    private void LoadAudio()
    {
        soundDictionary = new Dictionary<string, AudioClip>();
        foreach (AudioClip v in Resources.LoadAll<AudioClip>("Music"))
        {
            // Dictionary.Add throws if two clips in the folder share a name.
            soundDictionary.Add(v.name, v);
        }
    }

    public void PlayBgAudio(string audioName)
    {
        // The background volume is reset to 1 on each call while isPlay is true, undoing an
        // earlier mute.
        if (isPlay)
            bgAudioSources.volume = 1;
        if (soundDictionary.ContainsKey(audioName))
        {
            // A clip that is already playing is not replaced, so asking for a different track has
            // no effect until the current one stops.
            if (bgAudioSources.isPlaying)
                return;
            bgAudioSources.clip = soundDictionary[audioName];
            bgAudioSources.Play();
        }
        else
        {
            // An unknown name clears the clip but does not stop a track that is already playing.
            bgAudioSources.clip = null;
        }
    }
    public void PlayGameAudio(string audioName)
    {
        if (soundDictionary.ContainsKey(audioName))
        {
            if (gameAudioSources.isPlaying)
                return;
            gameAudioSources.clip = soundDictionary[audioName];
            gameAudioSources.Play();
        }
        else
        {
            gameAudioSources.clip = null;
        }
    }
    public void PlayEffectAudio(string audioName)
    {
        if (soundDictionary.ContainsKey(audioName))
        {
            // PlayOneShot lets repeated effects overlap on the same source.
            effectAudioSources.PlayOneShot(soundDictionary[audioName]);
        }
    }
    public void PlaytimeAudio(string audioName)
    {
        if (soundDictionary.ContainsKey(audioName))
        {
            // A timer sound that is still playing is not restarted; StoptimeAudio ends it.
            if (timeAudioSources.isPlaying)
                return;
            timeAudioSources.PlayOneShot(soundDictionary[audioName]);
        }
    }
    public void StoptimeAudio()
    {
        timeAudioSources.Stop();
    }
    /// <summary>
    /// 设置背景音乐的音量
    /// </summary>
    /// <param name="v"></param>
    public void SetBgVolum(float v)
    {
        // Applies v to every AudioSource in audioSources, not only the background source.
        for (int i = 0; i < audioSources.Length; i++)
        {
            audioSources[i].volume = v;
        }
    }
    /// <summary>
    /// 设置声音0-1
    /// </summary>
    /// <param name="v"></param>
    public void SetGameVolum(float v)
    {
        gameAudioSources.volume = v;
    }
    /// <summary>
    /// 设置音效的音量
    /// </summary>
    /// <param name="v"></param>
    public void SetEffectVolum(float v)
    {
        effectAudioSources.volume = v;
    }
    /// <summary>
    /// 设置背景音乐是否静音
    /// </summary>
    /// <param name="play"></param>
    public void IsPlayBgAudio(bool play)
    {
        // Calling Init here lets this method work even before Awake has set up the sources.
        Init();
        if (play)
        {
            bgAudioSources.Play();
        }
        else
        {
            bgAudioSources.Stop();
        }
    }
    /// <summary>
    /// 关闭声音
    /// </summary>
    public void OnVoiceClose()
    {
        for (int i = 0; i < audioSources.Length; i++)
        {
            audioSources[i].volume = 0;
        }
    }
    /// <summary>
    /// 打开声音
    /// </summary>
    public void OnVoiceOpen()
    {
        for (int i = 0; i < audioSources.Length; i++)
        {
            audioSources[i].volume = 1;
        }
    }
}

/*
 * Listens on MSGCenter for PLAY_BGM and PLAY_EFFECT, each carrying a MicData whose path names a
 * clip under the Resources "sound" folder. The on/off switches live in PlayerPrefs and default to
 * on. Turning a switch off also stops what is playing, while turning it on plays nothing until
 * music is next requested.
 */
using UnityEngine;

// Plays music on BGMPlayer's shared source and effects on its own source, following the saved switches.
public class SoundManager : BaseAllSceneSingleton<SoundManager>
{
    const string BGMKey = "sound_bgm";
    const string EffectKey = "sound_effect";
    private AudioSource effect;

    public override void Awake()
    {
        base.Awake();
        // Only the instance that GetInstance returns adds a source and registers handlers; a
        // duplicate returns here so each message is handled once.
        if (GetInstance() != this)
        {
            return;
        }
        effect = gameObject.AddComponent<AudioSource>();
        MSGCenter.GetInstance().Register("PLAY_BGM", OnPlayBGM);
        MSGCenter.GetInstance().Register("PLAY_EFFECT", OnPlayEffect);
    }

    public bool isBGMOpen()
    {
        // A missing key reads as 1, so a new player starts with sound on.
        return PlayerPrefs.GetInt(BGMKey, 1) == 1;
    }

    public bool isEffectOpen()
    {
        return PlayerPrefs.GetInt(EffectKey, 1) == 1;
    }

    public void OpenBGM()
    {
        PlayerPrefs.SetInt(BGMKey, 1);
    }

    public void CloseBGM()
    {
        PlayerPrefs.SetInt(BGMKey, 0);
        BGMPlayer.GetAudioSource().Stop();
    }

    public void OpenEffect()
    {
        PlayerPrefs.SetInt(EffectKey, 1);
    }

    public void CloseEffect()
    {
        PlayerPrefs.SetInt(EffectKey, 0);
        effect.Stop();
    }

    // Plays the current music (the last PLAY_BGM) from the start.
    public void PlayBGM(bool loop)
    {
        string name = BGMPlayer.GetInstance().BgmName;
        // With the switch off, or no music name recorded yet, nothing plays.
        if (!isBGMOpen() || name == string.Empty)
        {
            return;
        }
        AudioSource source = BGMPlayer.GetAudioSource();
        source.clip = GetAudioClip(name);
        source.loop = loop;
        source.Play();
    }

    public void SetBGMVolume(float volume)
    {
        BGMPlayer.GetAudioSource().volume = volume;
    }

    public void StopEffect()
    {
        effect.Stop();
    }

    public AudioClip GetAudioClip(string name)
    {
        return Resources.Load<AudioClip>("sound/" + name);
    }

    // The same music already on keeps playing across scenes.
    void OnPlayBGM(object data)
    {
        MicData mic = (MicData)data;
        if (mic.path == BGMPlayer.GetInstance().BgmName && BGMPlayer.GetAudioSource().isPlaying)
        {
            return;
        }
        // The name is recorded even while music is switched off, so a later PlayBGM starts this
        // track.
        BGMPlayer.GetInstance().BgmName = mic.path;
        PlayBGM(mic.loop);
    }

    void OnPlayEffect(object data)
    {
        if (isEffectOpen())
        {
            // PlayOneShot lets effects overlap on the one source, and CloseEffect's Stop cuts all
            // of them; the clip is loaded from Resources on every play.
            effect.PlayOneShot(GetAudioClip(((MicData)data).path));
        }
    }
}

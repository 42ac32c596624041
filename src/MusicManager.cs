/*
 * Plays background music on one AudioSource and effect clips on another, and keeps this object
 * alive across scene loads. Awake restores both mute flags from PlayerPrefsManager; SetBGMMute and
 * SetSoundMute change them and, unless store is false, write them back. Enum values select clips
 * from the serialized arrays with an offset of one.
 */
using UnityEngine;
using UnityEngine.UI;

public class MusicManager : SingletonMono<MusicManager>
{
    [SerializeField]
    private AudioSource BGM;
    [SerializeField]
    private AudioSource Sound;

    [SerializeField]
    private AudioClip[] BGMClip;
    [SerializeField]
    private AudioClip[] SoundClip;


    private void Awake()
    {
        SetMusicManager();
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
    }

    void SetMusicManager()
    {
        BGM.mute = PlayerPrefsManager.IsMuteBGM;
        Sound.mute = PlayerPrefsManager.IsMuteSound;
    }

    public void PlayBGM(BGMName bgm, bool loop)
    {
        // Enum value 0 has no clip; value n reads array slot n - 1, so value 1 reads BGMClip[0].
        if ((int)bgm - 1 < 0)
        {
            return;
        }

        switch (bgm)
        {
            case BGMName.Stage1:
                BGM.volume = 0.7f;
                break;
            case BGMName.Stage2:
                BGM.volume = 1f;
                break;
            default:
                BGM.volume = 0.7f;
                break;
        }

        BGM.loop = loop;
        if (BGMClip[(int)bgm - 1] != null)
        {
            // Volume and loop are already applied, but a clip that is already assigned is not
            // restarted, so repeated calls with the current track leave it playing uninterrupted.
            if (BGM.clip == BGMClip[(int)bgm - 1])
            {
                return;
            }
            BGM.clip = BGMClip[(int)bgm - 1];
            // A muted source gets the new clip without playing it; SetBGMMute(false) starts it
            // later because the source is then not playing.
            if (!BGM.mute)
            {
                BGM.Play();
            }
        }
    }

    public void PlaySound(SoundName sound)
    {
        // Same offset as PlayBGM: value 0 plays nothing, value n plays SoundClip[n - 1], and
        // PlayOneShot lets effects overlap.
        if ((int)sound - 1 < 0)
        {
            return;
        }

        if (SoundClip[(int)sound - 1] != null)
        {
            Sound.PlayOneShot(SoundClip[(int)sound - 1]);
        }
    }

    
    public void SetBGMMute(bool mute, bool store = true)
    {
        BGM.mute = mute;
        if (store)
        {
            PlayerPrefsManager.IsMuteBGM = BGM.mute;
        }

        if (!BGM.mute && !BGM.isPlaying)
        {
            BGM.Play();
        }
    }

    public void SetSoundMute(bool mute, bool store = true)
    {
        Sound.mute = mute;
        if (store)
        {
            PlayerPrefsManager.IsMuteSound = Sound.mute;
        }
    }

    public void SetBGMVolume(float value)
    {
        // Clamping keeps volume within 0..1, so 1.4 becomes 1 and -0.2 becomes 0.
        value = Mathf.Clamp01(value);
        BGM.volume = value;
    }

    public void SetSoundVolume(float value)
    {
        value = Mathf.Clamp01(value);
        Sound.volume = value;
    }
}

/*
 * Plays named clips from a serialized list through one AudioSource, scaling each by a master
 * volume that Awake loads from PlayerPrefs and the Volume setter saves. Play remembers its sound
 * so later volume changes rescale it, while PlayOneShot fires without recording it.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class Sound : MonoBehaviour
{
    [SerializeField]
    protected AudioSource _source;

    [SerializeField]
    protected SoundData[] _sounds;

    protected bool _isPause;

    public bool Pause
    {
        get { return _isPause; }
        set
        {
            _isPause = value;
            if (_isPause)
                _source.Pause();
            else
                _source.UnPause();
        }
    }

    protected float _volume;
    protected SoundData _playing;

    [SerializeField]
    protected string _keyVolumeSave = "KeyVolumeSaveSound";

    void Awake()
    {
        // A missing key yields 1, and the clamp keeps a stored out-of-range value within 0 to 1.
        _volume = PlayerPrefs.GetFloat(_keyVolumeSave, 1f);
        _volume = Mathf.Clamp01(_volume);
    }

    public void Stop()
    {
        _source.Stop();
    }

    public float Volume
    {
        get
        {
            return _volume;
        }
        set
        {
            _volume = value;
            _volume = Mathf.Clamp01(_volume);

            // A new value reaches the source at once for the sound that Play started.
            if (_playing != null)
                _source.volume = _volume * _playing.volume;
            // The clamped value is saved on every set, so setting 1.5 stores 1.
            PlayerPrefs.SetFloat(_keyVolumeSave, _volume);
        }
    }

    protected void Play(SoundData sound)
    {
        _playing = sound;
        _source.pitch = sound.pitch;
        _source.clip = sound.clip;
        // Effective loudness is master times clip volume, e.g. 0.5 * 0.8 = 0.4.
        _source.volume = _volume * sound.volume;
        _source.loop = sound.loop;
        _source.Play();
    }

    protected void PlayOneShot(SoundData sound)
    {
        _source.pitch = sound.pitch;
        _source.clip = sound.clip;
        _source.volume = _volume * sound.volume;
        _source.loop = sound.loop;
        // The one-shot plays at the source volume just set, and _playing is left unchanged.
        _source.PlayOneShot(sound.clip);
    }

    public void Play(string soundName)
    {
        // Names match case-insensitively, and the first match in the array wins.
        SoundData soundData = Array.Find(_sounds, (sound) => sound.keyName.ToUpper() == soundName.ToUpper());
        if (soundData == null)
        {
            Debug.LogWarning("Sound " + soundName + " not found");
            // An unknown name only logs, leaving current playback untouched.
            return;
        }
        Play(soundData);
    }

    public void PlayOneShot(string soundName)
    {
        // Unlike Play(string), this match is case-sensitive.
        SoundData soundData = Array.Find(_sounds, (sound) => sound.keyName == soundName);
        if (soundData == null)
        {
            Debug.LogWarning("Sound " + soundName + " not found");
            return;
        }

        PlayOneShot(soundData);
    }
}

[Serializable]
public class SoundData
{
    public string keyName;
    public AudioClip clip;
    public bool loop;
    [Range(0f, 1f)] public float volume = 1f;
    [Range(0f, 1f)] public float pitch = 1f;
}

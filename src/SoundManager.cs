using UnityEngine;

/// <summary>
///  lưu trữ âm trong trò chơi
/// và trực tiếp điều khiển
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
    /// <summary>
    /// game play
    /// </summary>
    [SerializeField]
    protected Sound _sfx;
    /// <summary>
    /// nhạc nền
    /// </summary>
    [SerializeField]
    protected Sound _music;
    /// <summary>
    /// tạm dừng sound game
    /// </summary>
    protected bool _isPause;
    /// <summary>
    /// giá trị âm thanh
    /// </summary>
    protected float _volume;
    /// <summary>
    /// lưu giả trị âm thanh
    /// </summary>
    protected string _keyVolumeSave = "KeyVolumeSoundManager";


    public Sound Sfx { get => _sfx; }
    public Sound Music { get => _music; }

    /// <summary>
    /// tạm dừng toàn bộ âm thanh
    /// </summary>
    public bool Pause
    {
        get => _isPause;
        set
        {
            // One flag drives both channels, so effects and music always pause and resume
            // together.
            _isPause = value;
            _sfx.Pause = _isPause;
            _music.Pause = _isPause;
        }
    }



    public override void Awake()
    {
        base.Awake();
        // A missing key gives full volume 1. Clamping also pulls a stored out-of-range value back
        // into 0..1.
        _volume = PlayerPrefs.GetFloat(_keyVolumeSave, 1);
        _volume = Mathf.Clamp01(_volume);
    }
    /// <summary>
    /// dừng toàn bộ âm thanh
    /// </summary>
    public void Stop()
    {
        _sfx.Stop();
        _music.Stop();
    }



    /// <summary>
    /// giá trị của âm thanh 
    /// </summary>
    public float Volume
    {
        get => _volume;
        set
        {
            // Clamped before saving, so the stored value always stays within 0..1. For example,
            // 1.5 is saved and applied as 1.
            _volume = value;
            _volume = Mathf.Clamp01(_volume);
            PlayerPrefs.SetFloat(_keyVolumeSave, _volume);
            _music.Volume = _volume;
            _sfx.Volume = _volume;
        }
    }
}

using UnityEngine;

/// <summary>
/// The numbers are the ones PanelEmotion's buttons send with EMOTION.
/// </summary>
public enum Emotion
{
    Sad = 1,
    Haha = 2,
    O = 3,
    Fun = 4
}

[System.Serializable]
public class EmotionData
{
    public Emotion type;
    public Sprite sprite;
}

/*
 * Asset mapping Emotion values to sprites; GetEmotion returns the first matching entry's sprite,
 * or null when none matches.
 */
using UnityEngine;

public class EmotionConfig : ScriptableObject
{
    [SerializeField] protected EmotionData[] _data;

    public Sprite GetEmotion(Emotion type)
    {
        for(int i = 0; i < _data.Length; i++)
        {
            if(_data[i].type == type)
            {
                return _data[i].sprite;
            }
        }

        return null;
    }
}

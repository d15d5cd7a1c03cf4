/*
 * Error messages keyed by numeric id, set in the inspector and read-only in code. GetError scans
 * the array and returns the first matching message, or "Unknown" when no id matches.
 */
using UnityEngine;

[System.Serializable]
public class ErrorInfo
{
    [SerializeField] protected int _id;
    [SerializeField] protected string _message;

    public int Id
    {
        get { return _id; }
    }
    public string Message
    {
        get { return _message; }
    }
}

public class ErrorInfoData : ScriptableObject
{
    [SerializeField] private ErrorInfo[] _errors;

    public string GetError(int idError)
    {
        for(int i = 0; i < _errors.Length; i++)
        {
            if(_errors[i].Id == idError)
            {
                return _errors[i].Message;
            }
        }
        return "Unknown";
    }
}

/*
 * Stores an inspector-set seat index and exposes it for reading and writing.
 */
using UnityEngine;

public class Chair : MonoBehaviour
{
    [SerializeField] protected int index;
    
    public int Index
    {
        get { return this.index; }
        set { this.index = value; }
    }    
}

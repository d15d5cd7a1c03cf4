/*
 * Generic MonoBehaviour base that keeps one live instance per type T, either registered in Awake
 * or found lazily in the scene. In Singleton mode the instance is kept across scene loads with
 * DontDestroyOnLoad; Static mode keeps it only for the current scene.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Object
{
    public enum Type
    {
        Singleton,
        Static,
    }

    [SerializeField]
    protected Type m_Type = Type.Singleton;

    /// <summary>
    /// Static fields exist once per closed generic type, so each T has its own instance and mode;
    /// before any Awake, m_TypeRef is Singleton, the first enum value.
    /// </summary>
    protected static Type m_TypeRef;
    protected static T m_Instance;

    public static T Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType(typeof(T)) as T;
                Debug.Log("m_Instance: " + (m_Instance != null));
                if (m_TypeRef == Type.Singleton && m_Instance != null)
                {
                    DontDestroyOnLoad(m_Instance);
                }
            }

            return m_Instance;
        }
    }

    public virtual void Awake()
    {
        m_TypeRef = m_Type;

        if (m_Instance == null)
        {
            m_Instance = this as T;

            if (m_TypeRef == Type.Singleton)
            {
                DontDestroyOnLoad(this);
            }
        }
        else if (this != m_Instance)
        {
            // A later copy destroys its whole GameObject, not just this component.
            Destroy(gameObject);
        }
    }

    public virtual void OnDestroy()
    {
        if (m_Instance == this)
        {
            m_Instance = null;
        }
    }
}

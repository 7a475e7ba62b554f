/*
 * Generic base that gives a MonoBehaviour type T a lazily found scene instance, and optionally
 * keeps that object alive across scene loads.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour
  where T : MonoBehaviour
{
    #region Singleton

    [SerializeField] private bool dontDestroyOnLoad = false;

    private static T _instance;
    public static T Instance
    {
        get
        {
            // Unity's == null is also true for destroyed objects, so a destroyed instance is
            // searched for again.
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<T>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Subclasses that override Awake must call base.Awake to keep dontDestroyOnLoad working.
    /// </summary>
    protected virtual void Awake()
    {
        if (dontDestroyOnLoad)
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    #endregion Singleton
}

using UnityEngine;

public class PersistentAudioListener : MonoBehaviour
{
    private static PersistentAudioListener pal;

    /// <summary>
    /// Survives scene loads; Move always positions the instance that awoke last.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(gameObject);

        pal = this;
    }

    public static void Move(Vector3 pos)
    {
        if (pal == null)
        {
            return;
        }

        pal.transform.position = pos;
    }
}

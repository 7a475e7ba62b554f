using UnityEngine;

public class PersistentAudioListener : MonoBehaviour
{
    private static PersistentAudioListener pal;

    /// <summary>
    /// Survives scene loads; a copy from the scene loaded again removes itself, so Move positions the one kept.
    /// </summary>
    void Awake()
    {
        if (pal != null)
        {
            Destroy(gameObject);
            return;
        }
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

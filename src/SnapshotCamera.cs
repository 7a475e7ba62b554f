/*
 * Once this camera has rendered, it hands the frame to the high-score snapshot for processing.
 */
using UnityEngine;

public class SnapshotCamera : MonoBehaviour
{
    [SerializeField] HighScoreSnapshot highScoreSnapshot;
    void OnPostRender()
    {
        highScoreSnapshot.ProcessSnapshot();
    }

}

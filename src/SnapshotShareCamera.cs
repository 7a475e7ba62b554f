/*
 * Once this camera has rendered, it hands the frame to the share snapshot for processing.
 */
using UnityEngine;

public class SnapshotShareCamera : MonoBehaviour
{
    [SerializeField] ShareSnapshot shareSnapshot;
    void OnPostRender()
    {
        shareSnapshot.ProcessSnapshot();
    }
}

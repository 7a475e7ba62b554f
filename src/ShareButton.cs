/*
 * Raises a static sharing flag, starts the snapshot share, and clears the flag after a delay.
 */
using System.Collections;
using UnityEngine;

public class ShareButton : MonoBehaviour {

    public static bool isSharing = false;

    public void Share () {
        isSharing = true;
        ShareSnapshot.Instance().Share();
        StartCoroutine(WaitThenSetNotSharing());
    }

    private IEnumerator WaitThenSetNotSharing() {
        // This wait clears the flag, not the share finishing.
        yield return Util.WaitForSeconds(5f, 0.1f);
        isSharing = false;
    }
}

// Stand-in for Photon PUN classic: Photon.MonoBehaviour (a MonoBehaviour with a cached photonView).
namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        private PhotonView cachedView;

        public PhotonView photonView
        {
            get
            {
                // A clone may carry its original's cache; a cache from another object is refetched.
                if (cachedView == null || cachedView.gameObject != gameObject)
                {
                    cachedView = GetComponent<PhotonView>();
                }
                return cachedView;
            }
        }
    }
}

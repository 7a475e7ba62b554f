using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Collects this obstacle's child colliders plus touching obstacles, so a run of pieces can be
/// treated as one group.
/// </summary>
public class GroupableObstacle : MonoBehaviour {
    [SerializeField]
    public bool isCornerPiece;
    [SerializeField]
    public Collider[] groupedColliders;

    /// <summary>
    /// Rebuilds the list from scratch; call Clear to drop it.
    /// </summary>
    public void Group() {
        List<Collider> groupedColliders = new List<Collider>();
        // add in all the child colliders
        foreach(Collider childCollider in GetComponentsInChildren<Collider>()) {
            if(!groupedColliders.Contains(childCollider)) {
                groupedColliders.Add(childCollider);
            }

            // to use Physics.OverlapBox, boundaries need to align with axial rows with 0 rotation, so we
            // need to zero out any rotation from the collider
            Quaternion originalRot = childCollider.transform.rotation;
            // Bounds read with identity rotation give the unrotated size; rotation is restored
            // straight after so the scene is unchanged.
            childCollider.transform.rotation = Quaternion.identity;
            Bounds childBounds = childCollider.bounds;
            childCollider.transform.rotation = originalRot;

            // Half extents grown by 10% so neighbours that just touch are caught, e.g. a size of 2
            // gives 1.1 rather than 1.
            Collider[] overlappingColliders = Physics.OverlapBox(childCollider.bounds.center, (childBounds.size * 0.5f) * 1.1f, originalRot, 1 << LayerMask.NameToLayer("Obstacles"));
            foreach(Collider overlappingCollider in overlappingColliders) {

                // only add this if it isn't already in the list
                if(!groupedColliders.Contains(overlappingCollider)) {

                    // only add it if it's the same rotation as the current obstacle
                    // -OR- the current obstacle is a corner object
                    // -OR- the currently overlapping object is a corner object
                    if(overlappingCollider.transform.rotation == originalRot || isCornerPiece || overlappingCollider.GetComponentInParent<GroupableObstacle>() != null && overlappingCollider.GetComponentInParent<GroupableObstacle>().isCornerPiece) {
                        groupedColliders.Add(overlappingCollider);
                    }
                }
            }
        }

        this.groupedColliders = groupedColliders.ToArray();
    }

    public void Clear() {
        groupedColliders = new Collider[0];
    }

    void OnDrawGizmosSelected()
	{
        Gizmos.color = Color.red;
        // Draws from the serialized array, so it shows the last Group result.
        foreach(Collider col in groupedColliders) {
            MeshFilter[] mfs = col.GetComponentsInChildren<MeshFilter>();
            foreach(var mf in mfs) {
                Gizmos.DrawWireMesh(mf.sharedMesh, col.transform.position, col.transform.rotation, col.transform.lossyScale);
            }
        }
    }
}

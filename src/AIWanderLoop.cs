/*
 * Keeps a looping list of waypoint Transforms and picks waypoints from it, skipping any that
 * PlayAreaWall.IsInArea rejects for the given safeZoneOnly flag. NearestNode picks a starting
 * waypoint, and NextNode and PreviousNode step around the loop from it.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.AI;

public class AIWanderLoop : MonoBehaviour {

	[SerializeField] public Transform[] nodes;

	/// <summary>
	/// Compares squared distances, so no square roots are needed. Returns null when nodes is empty
	/// or no node passes the area check.
	/// </summary>
	public Transform NearestNode(Vector3 toPoint, bool safeZoneOnly = false) {
		float nearestRSqr = Mathf.Infinity;
		Transform nearestT = null;

		for(int i = 0; i < nodes.Length; i++) {
			if (PlayAreaWall.IsInArea(nodes[i].transform.position, safeZoneOnly)) {
				float rSqr = Vector3.SqrMagnitude(nodes[i].position - toPoint);
				if (rSqr < nearestRSqr) {
					nearestT = nodes[i];
					nearestRSqr = rSqr;
				}
			}
		}

		return nearestT;
	}

	/// <summary>
	/// Walks forward from fromNode and wraps to the start, returning the first node that passes the
	/// area check. fromNode itself is never returned, and the result is null if fromNode is not in
	/// nodes or no other node qualifies. With 4 nodes and fromNode at index 3, indices 0, 1 and 2
	/// are tried in that order.
	/// </summary>
	public Transform NextNode(Transform fromNode, bool safeZoneOnly = false) {
		for(int i = 0; i < nodes.Length; i++) {
			if (nodes[i] == fromNode) {
				for(int x = 1; x < nodes.Length; x++) {
					int index = (i + x) % nodes.Length;
					if (index == i) {
						break;
					}
					if (PlayAreaWall.IsInArea(nodes[index].transform.position, safeZoneOnly)) {
						return nodes[index];
					}
				}
			}
		}
		return null;
	}
	public Transform PreviousNode(Transform fromNode, bool safeZoneOnly = false) {
		for(int i = 0; i < nodes.Length; i++) {
			if (nodes[i] == fromNode) {
				for(int x = 1; x < nodes.Length; x++) {
					// Adding nodes.Length keeps the index non-negative: from index 0 with 4 nodes,
					// x = 1 gives (0 - 1 + 4) % 4 = 3.
					int index = (i - x + nodes.Length) % nodes.Length;
					if (index == i) {
						break;
					}
					if (PlayAreaWall.IsInArea(nodes[index].transform.position,safeZoneOnly)) {
						return nodes[index];
					}
				}
			}
		}
		return null;
	}

	private void OnDrawGizmosSelected() {
		Gizmos.color = Color.yellow;
		for(int i = 0; i < nodes.Length; i++) {
			Gizmos.DrawSphere(nodes[i].position, 0.2f);
		}
		NavMeshPath path = new NavMeshPath();

		for(int i = 0; i < nodes.Length-1; i++) {
			NavMesh.CalculatePath(nodes[i].position, nodes[i+1].position, NavMesh.AllAreas, path);
			// When no path is found the corner count can be 0, so the loop bound is -1 and no
			// lines are drawn.
			for(int p = 0; p < path.corners.Length-1; p++) {
				Gizmos.color = Color.Lerp(Color.yellow, Color.red, (float)i/nodes.Length);
				Gizmos.DrawLine(path.corners[p], path.corners[p+1]);
			}
		}
		if (nodes.Length > 1) {
			NavMesh.CalculatePath(nodes[nodes.Length - 1].position, nodes[0].position, NavMesh.AllAreas, path);
			for(int p = 0; p < path.corners.Length-1; p++) {
				Gizmos.color = Color.red;
				Gizmos.DrawLine(path.corners[p], path.corners[p+1]);
			}
		}
	}
}

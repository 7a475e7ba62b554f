/*
 * On start, draws a unit circle in the XY plane from 37 points 10° apart, with the last point
 * repeating the first to close the loop.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;
using Photon;

public class LineRendererTest : UnityEngine.MonoBehaviour {
    [SerializeField]
    private LineRenderer lineRenderer;

	// Use this for initialization
	void Start () {
        List<Vector3> positions = new List<Vector3>();
        for (int i = 0; i <= 36; ++i) {
            positions.Add((Quaternion.Euler(0f, 0f, (i / 36f) * 360f)) * Vector3.left);
        }
        lineRenderer.positionCount = 37;
        lineRenderer.SetPositions(positions.ToArray());
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}

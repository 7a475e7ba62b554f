using UnityEngine;

public class LaserPointer : MonoBehaviour {
    [SerializeField]
    private LineRenderer lineRenderer;
    [SerializeField]
    private LayerMask castMask;
    [SerializeField]
    private Transform lengthMeasure;

    private bool isHidden = false;

    private float hideAngle;
    RaycastHit laserHit;

    public void Hide() {
        isHidden = true;

        lineRenderer.enabled = false;
    }

    public void Show() {
        isHidden = false;
        lineRenderer.enabled = true;
    }
	
	// Update is called once per frame
	void Update () {
        if (isHidden) return;

        // Angle between the beam direction and its horizontal projection, i.e. how far it tips up
        // or down.
        hideAngle = Vector3.Angle(new Vector3(-lineRenderer.transform.up.x, 0f, -lineRenderer.transform.up.z), -lineRenderer.transform.up);

        
        // The beam is shown only within 15 degrees of horizontal.
        if (hideAngle > 15f && lineRenderer.enabled) {
            lineRenderer.enabled = false;
        }
        else if (hideAngle <= 15f && !lineRenderer.enabled) {
            lineRenderer.enabled = true;
        }
        
        

        if (lineRenderer.enabled) {
            // The ray starts half a unit behind the origin and reaches 20 units; a hit ends the beam
            // at the hit point, a miss draws the full 20.
            if (Physics.Raycast(lineRenderer.transform.position + lineRenderer.transform.up * 0.5f, -lineRenderer.transform.up, out laserHit, 20f, castMask))
                lineRenderer.SetPositions(new Vector3[] { lineRenderer.transform.position, laserHit.point });
            else
                lineRenderer.SetPositions(new Vector3[] { lineRenderer.transform.position, lineRenderer.transform.position - lineRenderer.transform.up * 20f });
        }
    }
}

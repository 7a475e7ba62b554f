/*
 * Sets the attached light's shadow cull distance to 99999 on all 32 layers at start.
 */
using UnityEngine;

public class DisableLightCulling : MonoBehaviour {

	// Use this for initialization
	void Start () {
		float[] distances = new float[32]; 
		for(int i=0; i<distances.Length; i++) {
			distances[i] = 99999;
		}
		GetComponent<Light>().layerShadowCullDistances = distances;
	}

}

/*
 * At start, puts this particle system's renderer on the "foreground" sorting layer at order
 * sortLayer.
 */
using UnityEngine;

public class ParticleSortLayer : MonoBehaviour {
	public int sortLayer;
	// Initialization-time method.
	void Start () {
		GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "foreground";
		GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = sortLayer;
	}

	// Game update
	void Update () {
	
	}
}

using UnityEngine;

public class ParticleSorting : MonoBehaviour {
	public int sortingOrder = 3;
	// Use this for initialization
	void Start () {
		GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerID = 0;
		GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder  = sortingOrder;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

/*
 * Pulses the object's x scale between about 0.36 and 0.39, stepping 0.0005 per frame and reversing
 * at each bound.
 */
using UnityEngine;
using DG.Tweening;

public class placeZoom : MonoBehaviour {

	private bool _zoom = true;

	// Update is called once per frame
	void Update () {
		if (gameObject.transform.localScale.x >= 0.39f) {
			_zoom = false;
		} else if (gameObject.transform.localScale.x <= 0.36f){
			_zoom = true;
		}

		if (_zoom) {
			gameObject.transform.localScale += new Vector3 (0.0005f,0f,0f);
		} else {
			gameObject.transform.localScale -= new Vector3 (0.0005f,0f,0f);
		}
	
	}
}

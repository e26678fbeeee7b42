/*
 * Keeps the object still until flyAwayRoof is called, then moves it upward at speed every frame.
 */
using UnityEngine;

public class FlyAway : MonoBehaviour {

	public float speed;
	bool flying;

	void Update () {
		if (flying) {
			transform.position = transform.position + Vector3.up * speed * Time.deltaTime;
		}
	}

	public void flyAwayRoof(){
		flying = true;
	}
}

/*
 * Moves a bubble upward at speed units per second every frame. popBubble plays the sizeDown
 * animation, starts the child particle system, plays the pop sound if asked, and destroys the
 * bubble 0.3 seconds later.
 */
using UnityEngine;
using System.Collections;

public class BubbleScript : MonoBehaviour {

	public float speed;
	private ControlSounds soundController;

	void Start () {
		soundController = GameObject.FindGameObjectWithTag ("SoundController").GetComponent<ControlSounds> ();
	}

	void Update () {
		// rises from where it was put, in units per second
		transform.position = transform.position + Vector3.up * speed * Time.deltaTime;
	}

	/// <summary>
	/// With soundEffect true this relies on Start having already run, because Start is where the
	/// sound controller is found.
	/// </summary>
	public void popBubble(bool soundEffect){
		GetComponent<Animator> ().enabled = true;
		GetComponent<Animator> ().Play ("sizeDown");
		gameObject.GetComponentInChildren<ParticleSystem> ().Play ();
		if (soundEffect) {
			soundController.playBubblePopSound ();
		}
		StartCoroutine (destroyBubble ());
	}

	IEnumerator destroyBubble(){
		yield return new WaitForSeconds (0.30f);
		Destroy (gameObject);
	}
}

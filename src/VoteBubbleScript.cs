/*
 * Moves a vote-choice bubble. After a random delay it rises from its spawn point to highPoint,
 * then bobs between highPoint and lowPoint without end, and each leg is eased with smoothstep. The
 * highlight lasts one frame at a time. popVoteBubble shrinks the bubble, plays its particles and
 * destroys it 0.3 s later.
 */
using UnityEngine;
using System.Collections;

public class VoteBubbleScript : MonoBehaviour {

	// Use this for initialization
	bool up;
	bool loopDown;

	bool randomized;
	bool randOn;
	float randDelay;

	public float lowPoint;
	public float highPoint;
	public float speed;
	public float wobbleSpeed;

	public Transform rotationTarget;
	private int choiceNumber;

	/// <summary>
	/// Set in Start. lowVec and highVec keep the spawn x and z, so all movement is vertical.
	/// </summary>
	private Vector3 spawnPoint;
	private Vector3 lowVec;
	private Vector3 highVec;
	float firstRoute;
	float loopRoute;
	float startTime;
	private ControlSounds soundController;

	bool highlighted;
	Color stdColor;
	Color highlightColor;

	void Start () {
		up = false;
		loopDown = true;
		randomized = false;
		randOn = false; 
		spawnPoint = gameObject.transform.position;
		lowVec = new Vector3 (gameObject.transform.position.x, lowPoint, gameObject.transform.position.z);
		highVec = new Vector3 (gameObject.transform.position.x, highPoint, gameObject.transform.position.z);

		firstRoute = Vector3.Distance(spawnPoint, highVec);
		loopRoute = Vector3.Distance(highVec, lowVec);

		soundController = GameObject.FindGameObjectWithTag ("SoundController").GetComponent<ControlSounds> ();

		highlighted = false;
		stdColor = GetComponent<Renderer>().material.color;
		highlightColor = new Color (0.58f, 0.58f, 0.58f, 0.5f);
	}

	/// <summary>
	/// Sets a flag that LateUpdate clears, so the highlight colour shows only in frames where this
	/// is called before Update.
	/// </summary>
	public void highlight(){
		highlighted = true;
	}

	public void setChoiceNumber(int no){
		choiceNumber = no;
	}

	public int getChoiceNumber(){
		return choiceNumber;
	}
	
	IEnumerator randomWobbleInterval(){
		// The delay is 1 to 10 s, drawn per bubble, so each bubble starts moving at its own time.
		randDelay = Random.Range (1f, 10f);
		yield return new WaitForSeconds (randDelay);
		randomized = true;
		randOn = false;
	}
	
	void Update () {
		// Until the delay ends, startTime is reset every frame, so the first leg is timed from the
		// end of the delay. randOn stops the coroutine from starting twice.
		if(!randomized){
			if(!randOn) StartCoroutine(randomWobbleInterval ());
			randOn = true;
			startTime = Time.time;
		}
		else if(randomized && !randOn){
			if(!up){	// start wobbling after start delay
				// newCenter is the share of the leg already covered. Smoothstep 3x² - 2x³ eases
				// it, so x = 0.25 gives 0.156 and x = 0.5 gives 0.5.
				float position = speed * (Time.time - startTime);
				float newCenter = position / firstRoute; // normalised by the distance
				float smoothCenter = newCenter; // https://forum.unity.com/threads/understanding-slerp-lerp-and-how-to-use-them.270806/
				smoothCenter = smoothCenter * smoothCenter * (3.0f - 2.0f * smoothCenter);
				transform.position = Vector3.Lerp(spawnPoint, highVec, smoothCenter);
				if(newCenter >= 1.0f){up = true; startTime = Time.time;} // start moving from other point
			}
			else{		// keep wobbling
				float position = wobbleSpeed * (Time.time - startTime);
				// The down and up legs both use wobbleSpeed over the same distance, so each takes
				// loopRoute / wobbleSpeed seconds.
				float newCenter = position / loopRoute;
				float smoothCenter = newCenter;
				smoothCenter = smoothCenter * smoothCenter * (3.0f - 2.0f * smoothCenter);
				if(loopDown){
					transform.position = Vector3.Lerp(highVec, lowVec, smoothCenter);
					if(newCenter >= 1.0f){loopDown = !loopDown; startTime = Time.time;} // start moving from other point
				}
				else{		// keep wobbling
					transform.position = Vector3.Lerp(lowVec, highVec, smoothCenter);
					if(newCenter >= 1.0f){loopDown = !loopDown; startTime = Time.time;} // start moving from other point
				}
			}
		}

		Renderer rend = GetComponent<Renderer>();
		if (highlighted) {
			rend.material.color = highlightColor;
		} else {
			rend.material.color = stdColor;
		}
	}

	void LateUpdate(){
		highlighted = false;		// keeps bubble highlighted if gaze-raycaster hits all frames
	}

	public void setText(string txt){
		TextMesh lb = this.gameObject.GetComponentInChildren<TextMesh> ();
		lb.text = txt;
	}

	public string getText(){
		return this.gameObject.GetComponentInChildren<TextMesh> ().text;
	}

	public void popVoteBubble(bool soundEffect){ 
		// initiates destroying this object and its child particles: particles are destroyed just before the bubble here
		ParticleSystem ps = this.gameObject.GetComponentInChildren<ParticleSystem> ();
		// Enables the Animator so it can play the sizeDown shrink.
		this.gameObject.GetComponent<Animator> ().enabled = true;
		this.gameObject.GetComponent<Animator> ().Play ("sizeDown");
		ps.Play ();
		if (soundEffect) {
			soundController.playBubblePopSound ();
		}
		StartCoroutine (destroyVoteBubble ());
	}

	IEnumerator destroyVoteBubble(){
		// The 0.30 s wait lets the shrink and particles play before Destroy removes the bubble and
		// its children.
		yield return new WaitForSeconds (0.30f);
		Destroy (this.gameObject);
	}
}

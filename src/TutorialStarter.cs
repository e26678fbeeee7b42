/*
 * Runs a tutorial round of the voting task. Start turns off teleporting and reads two word lists
 * from a file. StartTutorialSection turns teleporting back on, clears the board, removes the roof
 * and schedules a round. Each round plays a sample and spawns six word bubbles. votingDone, called
 * from outside, either schedules the next round or ends the tutorial. endTutorial pops the
 * background bubbles and loads the Main scene.
 */
using UnityEngine;
using System.Collections;

public class TutorialStarter : MonoBehaviour {

	/// <summary>
	/// Read from the material in Start, so Update can put it back whenever highlighted is false.
	/// </summary>
	Color stdColor;
	Color highlightColor;
	bool highlighted;

	bool tutorialOn;
	/// <summary>
	/// Lets Update start the newBubble loop only once. Clearing it ends the running loop at its
	/// next check.
	/// </summary>
	bool spawningOn;
	TeleportVive tv;
	ParabolicPointer pp;

	public BubbleScript originalTarget;
	public VoteBubbleScript originalChoice;
	public ControlSounds audioPlayer;
	public TutorialPlayerScript tp;
	public FlyAway roofScript;

	public float radius;
	public Transform rotationTarget;

	private string [][] tutorialWords; // sisaltaa myos koehenkiloiden about-osuuden sampleista
	int [] tutorialSamples;
	int currentSample; // keep track of which sample tutorial should use next

	/// <summary>
	/// Both are ints, so Random.Range returns whole numbers from 2 to 17 for x and z.
	/// </summary>
	private int MIN = 2;
	private int MAX = 18; // just use same in x,z

	// Use this for initialization
	void Start () {
		highlighted = false;
		stdColor = GetComponent<Renderer>().material.color;
		highlightColor = new Color (1f, 0.94f, 0.63f);

		tv = FindObjectOfType<TeleportVive> ();
		pp = FindObjectOfType<ParabolicPointer> ();
		tv.enabled = false;
		pp.enabled = false;

		tutorialOn = false;
		spawningOn = false;

		loadTutorialSamples ();
		currentSample = 0;
	}

	private void loadTutorialSamples () {
		tutorialWords = new string [2][];
		string filePath = "TestData/MRT_words.txt";
		System.IO.StreamReader file = new System.IO.StreamReader (filePath, System.Text.Encoding.Default);
		string contentsString = file.ReadToEnd ();
		string[] rows = contentsString.TrimEnd ().Split ('\n');
		tutorialSamples = new int [2];
		// The sample numbers are the 1-based row numbers of the last two rows. With 10 rows the
		// samples are 9 and 10, and their words come from rows[8] and rows[9].
		tutorialSamples [0] = rows.Length-1;
		tutorialSamples [1] = rows.Length;
		tutorialWords[0] = rows[rows.Length-2].Split(' ');
		tutorialWords[1] = rows[rows.Length-1].Split(' ');
		file.Close ();
	}

	// Update is called once per frame
	void Update () {
		Renderer rend = GetComponent<Renderer>();

		if (highlighted) {
			rend.material.color = highlightColor;
		} else {
			rend.material.color = stdColor;
		}

		if(tutorialOn && !spawningOn){
			StartCoroutine (newBubble());
			spawningOn = true;
		}
	}

	public void highlight(bool state){
		highlighted = state;
	}

	public void StartTutorialSection(){
		if (!tutorialOn) {
			tv.enabled = true;
			pp.enabled = true; // technically these should trigger when SteamVR_Pointer activates

			tutorialOn = true;

			deleteBoard ();
			roofScript.flyAwayRoof ();
			StartCoroutine (voteSpawner ());
		}
	}

	public void endTutorial(){
		StartCoroutine (destroyAllBubbles ());
	}

	/// <summary>
	/// Once both samples are used, it reports the end, restores the start text and stops the bubble
	/// loop. Otherwise the next round starts after voteSpawner's waits.
	/// </summary>
	public void votingDone(){
		currentSample++;
		if (currentSample >= tutorialSamples.Length) {
			tp.finishTutorial ();
			switchBoard ();
			tutorialOn = false;
			spawningOn = false;
		} else {
			StartCoroutine (voteSpawner());
		}
	}

	/// <summary>
	/// Waits 5 s, beeps, then waits 1 s more. The sample number is set before spawnChoices plays
	/// the sample.
	/// </summary>
	IEnumerator voteSpawner(){
		yield return new WaitForSeconds (5f);
		audioPlayer.playBeep ();
		yield return new WaitForSeconds (1f);
		audioPlayer.setSampleNumber (tutorialSamples [currentSample]);
		tp.announceVoting ();
		spawnChoices (currentSample);
	}

	private void switchBoard(){  // wont work after deleting this object
		GameObject starter = GameObject.FindGameObjectWithTag ("TutorialStarter");
		TextMesh[] meshes = starter.GetComponentsInChildren<TextMesh> ();
		meshes [0].alignment = TextAlignment.Center;
		meshes [0].text = "Let's start!";
		meshes [1].alignment = TextAlignment.Center;
		meshes [1].text = "Shoot this panel\nto start the test.";
	}

	private void deleteBoard (){
		GameObject starter = GameObject.FindGameObjectWithTag ("TutorialStarter");
		TextMesh[] meshes = starter.GetComponentsInChildren<TextMesh> ();

		meshes [0].text = string.Empty;
		meshes [1].text = string.Empty;
	}

	private void spawnChoices(int sample){
		audioPlayer.playSample ();
		// Places six bubbles at 60° steps around rotationTarget, radius units below y = 0. With
		// radius 3, b = 1 gives the offset (1.5, -3, 2.6). Each word row needs at least six
		// space-separated words.
		for (int b = 0; b < 6; b++) {
			float angle = b * Mathf.PI * 2f / 6f;
			Vector3 pos = new Vector3 (Mathf.Cos (angle), -1f, Mathf.Sin (angle)) * radius;
			pos = new Vector3 (pos.x + rotationTarget.transform.position.x, pos.y, pos.z + rotationTarget.transform.position.z);
			Quaternion rot = new Quaternion ();
			// Turns each bubble to face away from a point under the centre at y = -5.
			rot.SetLookRotation (pos - new Vector3(rotationTarget.transform.position.x, -5f, rotationTarget.transform.position.z));

			VoteBubbleScript vb = Instantiate (originalChoice, pos, rot);
			string word = tutorialWords [sample] [b];
			vb.setText (word);
		}
	}

	IEnumerator newBubble(){ // spawn new background bubbles in the scene
		float newX = Random.Range (MIN, MAX);
		float newY = Random.Range (-5f, -1f); // just under the floor
		float newZ = Random.Range (MIN, MAX);
		Vector3 newPos = new Vector3 (newX, newY, newZ);
		Instantiate (originalTarget, newPos, originalTarget.transform.rotation);

		// The next step starts only if spawningOn is still set after this wait, so spawning stops
		// within 2 s of it being cleared.
		yield return new WaitForSeconds (2f); // next bubble will rise 1.5 seconds after starting to be visible

		if(spawningOn){
			StartCoroutine (newBubble());
		}
	}

	IEnumerator destroyAllBubbles (){
		GameObject starter = GameObject.FindGameObjectWithTag ("TutorialStarter");
		TextMesh[] meshes = starter.GetComponentsInChildren<TextMesh> ();

		meshes [0].text = string.Empty; // remove end screen text rapidly
 		meshes [1].text = string.Empty;

		var bubbles = FindObjectsOfType<BubbleScript> ();
		foreach (BubbleScript b in bubbles) {
			b.popBubble (false);
		}
		yield return new WaitForSeconds (2f); // enough time for player to read the text
		
		UnityEngine.SceneManagement.SceneManager.LoadScene ("Main");
	}
}

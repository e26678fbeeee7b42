// The start, in the engine's place: builds the tutorial scene as its file would hold it, runs the
// frames and plays the player's shots (the player's input script is not part of this code).
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;

/// <summary>
/// Builds the tutorial scene in code, runs it frame by frame through Engine.runFrame and plays a
/// whole tutorial, logging the board, roof, bubbles and choices at each step. buildScene creates
/// the sound controller, the player, the roof, two inactive templates (a bubble and a vote choice)
/// and the board, then wires all of them into a TutorialStarter. runUntil and run advance time in
/// fixed 0.1 s frames, and the tests use them too. Main shoots the board, votes in two rounds,
/// waits, and shoots the board again until a scene load is recorded.
/// </summary>
public static class Example {

	public const float frameTime = 0.1f;

	/// <summary>
	/// One word row per line, with trailing whitespace trimmed so a final newline adds no empty
	/// row; for example, three lines give three rows and three samples.
	/// </summary>
	public static readonly string[] rows = System.IO.File.ReadAllText ("TestData/MRT_words.txt").TrimEnd ().Split ('\n');

	public static TutorialStarter buildScene(){
		GameObject sounds = new GameObject ("SoundController") { tag = "SoundController" };
		sounds.AddComponent<AudioSource> ();
		ControlSounds audioPlayer = sounds.AddComponent<ControlSounds> ();
		audioPlayer.beep = new AudioClip ("beep");
		audioPlayer.bubblePop = new AudioClip ("bubble pop");
		// One clip per row, named "sample 1" up to "sample N"; the tests expect the first round to
		// play sample N-1 with row N-2 and the second round to play sample N with row N-1.
		audioPlayer.samples = Enumerable.Range (1, rows.Length).Select (n => new AudioClip ("sample " + n)).ToArray ();

		GameObject player = new GameObject ("Player");
		player.AddComponent<AudioSource> ();
		TutorialPlayerScript tp = player.AddComponent<TutorialPlayerScript> ();
		tp.votingAnnouncement = new AudioClip ("voting announcement");
		tp.tutorialEnd = new AudioClip ("tutorial end");

		player.AddComponent<TeleportVive> ();
		player.AddComponent<ParabolicPointer> ();
		player.transform.position = new Vector3 (10f, 0f, 10f);
		FlyAway roof = new GameObject ("Roof").AddComponent<FlyAway> ();
		roof.transform.position = new Vector3 (10f, 4f, 10f);
		roof.speed = 2f;

		// Both templates start inactive, so only copies made from them take part in the scene.
		BubbleScript bubble = prefab<BubbleScript> ("Bubble");
		bubble.speed = 1f;
		VoteBubbleScript choice = prefab<VoteBubbleScript> ("Choice");
		choice.lowPoint = 1f;
		choice.highPoint = 2f;
		choice.speed = 1f;
		choice.wobbleSpeed = 0.5f;
		choice.rotationTarget = player.transform;

		// The board starts grey; the highlight test expects this same colour to return after
		// highlighting ends.
		GameObject board = new GameObject ("Board") { tag = "TutorialStarter" };
		board.AddComponent<Renderer> ().material.color = new Color (0.3f, 0.3f, 0.3f);
		TutorialStarter starter = board.AddComponent<TutorialStarter> ();
		addText (board, "Tutorial");
		addText (board, "Shoot this panel\nto start the tutorial.");
		starter.originalTarget = bubble;
		starter.originalChoice = choice;
		starter.audioPlayer = audioPlayer;
		starter.tp = tp;
		starter.roofScript = roof;
		// The radius of the circle the six choices are laid out on around the player.
		starter.radius = 3f;
		starter.rotationTarget = player.transform;
		return starter;
	}

	static void addText(GameObject parent, string text){
		GameObject g = new GameObject ("Text");
		g.AddComponent<TextMesh> ().text = text;
		g.transform.SetParent (parent.transform);
	}

	/// <summary>
	/// Makes an inactive object that carries a renderer, a disabled animator, an empty text child
	/// and a particle child, which the popping and highlighting code works on, and returns the
	/// component T added to it.
	/// </summary>
	static T prefab<T>(string name) where T : MonoBehaviour, new(){
		GameObject g = new GameObject (name);
		g.SetActive (false); // a prefab
		g.AddComponent<Renderer> ();
		g.AddComponent<Animator> ().enabled = false;
		addText (g, "");
		new GameObject ("Particles").AddComponent<ParticleSystem> ().transform.SetParent (g.transform);
		return g.AddComponent<T> ();
	}

	public static void runUntil(System.Func<bool> done){ // for a minute at most
		// done is checked before each frame, so nothing runs if it already holds; the deadline is
		// measured in game time, which rises by frameTime each frame.
		for (float end = Time.time + 60f; !done (); Engine.runFrame (frameTime)) {
			if (Time.time > end) throw new System.TimeoutException ();
		}
	}

	public static void run(float seconds){
		float end = Time.time + seconds;
		// Stops at the first frame that reaches end; run(15f) therefore takes about 150 frames.
		runUntil (() => Time.time >= end);
	}

	static void Main(){
		TutorialStarter starter = buildScene ();
		Renderer rend = starter.GetComponent<Renderer> ();
		// Logs the board texts, board colour, roof height, bubble count and every choice's word
		// and position in a single line.
		System.Action<string> say = what => Debug.Log (what + ": board '" + string.Join (" | ", starter.gameObject.GetComponentsInChildren<TextMesh> ().Select (t => t.text))
			+ "' " + rend.material.color + ", roof at " + starter.roofScript.transform.position.y + ", bubbles " + Object.FindObjectsOfType<BubbleScript> ().Length
			+ ", choices: " + string.Join (", ", Object.FindObjectsOfType<VoteBubbleScript> ().Select (c => c.getText () + " at " + c.transform.position)));
		starter.highlight (true);
		Engine.runFrame (frameTime);
		say ("aiming at the board");
		starter.highlight (false);
		starter.StartTutorialSection ();
		Engine.runFrame (frameTime);
		say ("shot the board");
		// Each round waits for all six choices, lets them move for 15 s and then shoots one
		// choice, index 1 in the first round and index 2 in the second, in the order
		// FindObjectsOfType returns them.
		for (int round = 1; round <= 2; round++) {
			runUntil (() => Object.FindObjectsOfType<VoteBubbleScript> ().Length == 6);
			say ("round " + round);
			run (15f);
			VoteBubbleScript[] choices = Object.FindObjectsOfType<VoteBubbleScript> ();
			say ("15 s later, shooting " + choices [round].getText ());
			foreach (VoteBubbleScript c in choices) {
				// Only the chosen choice pops with sound; the rest pop silently, and votingDone
				// follows after every choice has been popped.
				c.popVoteBubble (c == choices [round]);
			}
			starter.votingDone ();
			// The next round only starts counting once every popped choice has been removed.
			runUntil (() => Object.FindObjectsOfType<VoteBubbleScript> ().Length == 0);
		}
		say ("voted twice");
		run (5f);
		say ("5 s later, shooting the board");
		starter.endTutorial ();
		// The board's second shot ends the tutorial, and the load happens after a delay, so frames
		// are run until one is recorded.
		runUntil (() => SceneManager.loadedScene != null);
		Debug.Log ("scene loaded: " + SceneManager.loadedScene);
	}
}

/*
 * Runs xUnit checks on the tutorial scene that Example.buildScene creates, rebuilding it before
 * every test and advancing it in 0.1 s frames. Small helpers read what the player would see or
 * hear: the choices, bubbles, last sound, board texts and choice words. startRound and vote drive
 * the flow from the start to a chosen voting round, and the tests then check timings, positions,
 * colours and the end of the tutorial. Time values are compared with a tolerance of 0.15 s, which
 * is one and a half frames.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)] // the engine stand-in is static

public class TutorialTests {

	/// <summary>
	/// The board component of the scene built for the current test.
	/// </summary>
	TutorialStarter starter;

	public TutorialTests(){
		SceneManager.LoadScene ("Tutorial"); // each test starts from an empty scene
		starter = Example.buildScene ();
		Engine.runFrame (Example.frameTime);
	}

	static VoteBubbleScript[] choices() => Object.FindObjectsOfType<VoteBubbleScript> ();
	static BubbleScript[] bubbles() => Object.FindObjectsOfType<BubbleScript> ();
	/// <summary>
	/// Null until the sound controller has played a clip.
	/// </summary>
	string sound() => starter.audioPlayer.GetComponent<AudioSource> ().clip?.name;
	string[] board() => starter.gameObject.GetComponentsInChildren<TextMesh> ().Select (t => t.text).ToArray ();
	string[] words() => choices ().Select (c => c.getText ()).ToArray ();

	void startRound(int votes){ // starts the tutorial, votes, and waits until the next round's choices start
		starter.StartTutorialSection ();
		// With votes 0 this waits only for the first round's six choices; with votes 1 it waits
		// for them, votes, and then waits for the second round's choices.
		for (int r = 0; r <= votes; r++) {
			if (r > 0) vote ();
			Example.runUntil (() => choices ().Length == 6);
		}
		// One more frame after the choices appear, so the tests see them after they have been
		// updated once.
		Engine.runFrame (Example.frameTime);
	}

	/// <summary>
	/// Pops every choice without sound, reports the vote, then waits until every choice is gone.
	/// </summary>
	void vote(){
		foreach (VoteBubbleScript c in choices ()) {
			c.popVoteBubble (false);
		}
		starter.votingDone ();
		Example.runUntil (() => choices ().Length == 0);
	}

	[Fact]
	public void firstRoundTakesTheSecondLastRow(){
		startRound (0);
		// The first round uses the second-last row and its sample.
		Assert.Equal ("sample " + (Example.rows.Length - 1), sound ());
		Assert.Equal (Example.rows [Example.rows.Length - 2].Split (' '), words ());
	}

	[Fact]
	public void boardHighlightTurnsOnAndBack(){
		Renderer rend = starter.GetComponent<Renderer> ();
		Color std = rend.material.color;
		starter.highlight (true);
		Engine.runFrame (Example.frameTime);
		Assert.Equal (new Color (1f, 0.94f, 0.63f), rend.material.color);
		starter.highlight (false);
		Engine.runFrame (Example.frameTime);
		Assert.Equal (std, rend.material.color);
	}

	[Fact]
	public void startTutorialSectionStartsBubblesAndFirstRound(){
		float roofHeight = starter.roofScript.transform.position.y;
		starter.StartTutorialSection ();
		Assert.True (Object.FindObjectOfType<TeleportVive> ().enabled && Object.FindObjectOfType<ParabolicPointer> ().enabled);
		Assert.Equal (new[] { "", "" }, board ());
		Engine.runFrame (Example.frameTime);
		Vector3 p = bubbles () [0].transform.position;
		// Bubbles spawn at whole-number x and z from 2 to 17, and at a height below the floor
		// between -5 and -1.
		Assert.True (p.x == (int)p.x && p.x >= 2 && p.x <= 17 && p.z == (int)p.z && p.z >= 2 && p.z <= 17 && p.y >= -5 && p.y <= -1);
		float beep = Time.time + 5f;
		Example.runUntil (() => sound () == "beep");
		// The beep comes about 5 s after the start.
		Assert.Equal (beep, Time.time, 0.15f);
		Assert.True (starter.roofScript.transform.position.y > roofHeight);
		Assert.Equal (3, bubbles ().Length); // at 0.1, 2.1 and 4.1 s
		Example.runUntil (() => choices ().Length == 6);
		// The six choices appear about 1 s after the beep, along with the voting announcement.
		Assert.Equal (beep + 1f, Time.time, 0.15f);
		Assert.Equal ("voting announcement", starter.tp.GetComponent<AudioSource> ().clip.name);
		// 60 degrees apart on a circle of radius 3 around (10, 0, 10), at height -3
		Assert.Equal ("(13.00, -3.00, 10.00) (11.50, -3.00, 12.60) (8.50, -3.00, 12.60) (7.00, -3.00, 10.00) (8.50, -3.00, 7.40) (11.50, -3.00, 7.40)",
			string.Join (" ", choices ().Select (c => c.transform.position)));
	}

	[Fact]
	public void secondStartChangesNothing(){
		starter.StartTutorialSection ();
		Example.run (1f);
		// A second start 1 s later must not add another set: 9 s after the first start there are
		// still exactly six choices.
		starter.StartTutorialSection ();
		Example.run (8f);
		Assert.Equal (6, choices ().Length);
	}

	[Fact]
	public void votingDoneStartsSecondRoundThenEndsTutorial(){
		startRound (1);
		// The second round moves on to the last row and the last sample.
		Assert.Equal ("sample " + Example.rows.Length, sound ());
		Assert.Equal (Example.rows [Example.rows.Length - 1].Split (' '), words ());
		vote ();
		Assert.Equal ("tutorial end", starter.tp.GetComponent<AudioSource> ().clip.name);
		Assert.Equal (new[] { "Let's start!", "Shoot this panel\nto start the test." }, board ());
		Assert.All (starter.gameObject.GetComponentsInChildren<TextMesh> (), t => Assert.Equal (TextAlignment.Center, t.alignment));
		int count = bubbles ().Length;
		Example.run (5f);
		// Once the tutorial has ended, no more bubbles spawn.
		Assert.Equal (count, bubbles ().Length);
	}

	[Fact]
	public void endTutorialPopsBubblesSilentlyAndLoadsMain(){
		startRound (1);
		vote ();
		starter.endTutorial ();
		Assert.Equal (new[] { "", "" }, board ());
		// All bubbles are gone within 1 s without a pop sound, and the scene has not been replaced
		// yet.
		Example.run (1f);
		Assert.Empty (bubbles ());
		Assert.NotEqual ("bubble pop", sound ());
		Assert.Equal ("Tutorial", SceneManager.loadedScene);
		// The main scene is loaded between 1 s and 2.1 s after the shot.
		Example.run (1.1f);
		Assert.Equal ("Main", SceneManager.loadedScene);
	}

	[Fact]
	public void voteBubbleRisesThenMovesBetweenHighAndLow(){
		startRound (0);
		Transform t = choices () [0].transform;
		float y = t.position.y, spawned = Time.time;
		Example.runUntil (() => t.position.y > y); // after the random start delay
		// The frame that first raised the choice began one frame before the current time.
		float start = Time.time - Example.frameTime;
		// The private start delay randDelay is read by reflection and compared with the time the
		// rise began.
		Assert.Equal (spawned + (float)typeof (VoteBubbleScript).GetRuntimeFields ().First (f => f.Name == "randDelay").GetValue (choices () [0]), start, 0.15f);
		// rises 5 units at speed 1 to highPoint 2, then 1 unit at wobbleSpeed 0.5 to lowPoint 1 and back
		foreach ((float to, float seconds) in new[] { (2f, 5f), (1f, 2f), (2f, 2f) }) {
			// Each leg ends when the height is within 0.01 of its target; its duration counts from
			// the end of the previous leg.
			Example.runUntil (() => System.MathF.Abs (t.position.y - to) < 0.01f);
			Assert.Equal (start + seconds, Time.time, 0.15f);
			start = Time.time;
		}
	}

	[Fact]
	public void voteBubbleHighlightLastsOneFrame(){
		startRound (0);
		Renderer rend = choices () [0].GetComponent<Renderer> ();
		Color own = rend.material.color;
		choices () [0].highlight ();
		Engine.runFrame (Example.frameTime);
		// While highlighted, the choice shows a half-transparent grey for the next frame only.
		Assert.Equal (new Color (0.58f, 0.58f, 0.58f, 0.5f), rend.material.color);
		Engine.runFrame (Example.frameTime);
		Assert.Equal (own, rend.material.color);
	}

	[Fact]
	public void popShrinksPlaysParticlesAndSoundOnlyWhenAsked(){
		startRound (0);
		VoteBubbleScript choice = choices () [0];
		BubbleScript bubble = bubbles () [0];
		// The bubble pops silently, so the pop sound is heard only after the choice pops with
		// sound.
		bubble.popBubble (false);
		Assert.NotEqual ("bubble pop", sound ());
		choice.popVoteBubble (true);
		Assert.Equal ("bubble pop", sound ());
		foreach (Component popped in new Component[] { bubble, choice }) {
			Assert.True (popped.GetComponent<Animator> ().enabled);
			Assert.Equal ("sizeDown", popped.GetComponent<Animator> ().state);
			Assert.True (popped.gameObject.GetComponentInChildren<ParticleSystem> ().isPlaying);
		}
		// A popped choice still exists after 0.25 s and has been removed by 0.35 s.
		Example.run (0.25f);
		Assert.Contains (choice, choices ());
		Example.run (0.1f);
		Assert.DoesNotContain (choice, choices ());
	}
}

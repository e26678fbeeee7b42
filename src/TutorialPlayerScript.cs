/*
 * Plays either the voting announcement or the tutorial end clip through the AudioSource on the
 * same object, replacing the clip it held.
 */
using UnityEngine;

public class TutorialPlayerScript : MonoBehaviour {

	public AudioClip votingAnnouncement;
	public AudioClip tutorialEnd;

	public void announceVoting(){
		play (votingAnnouncement);
	}

	public void finishTutorial(){
		play (tutorialEnd);
	}

	void play(AudioClip clip){
		AudioSource source = GetComponent<AudioSource> ();
		source.clip = clip;
		source.Play ();
	}
}

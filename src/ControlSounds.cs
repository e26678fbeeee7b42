using UnityEngine;

public class ControlSounds : MonoBehaviour {

	public AudioClip beep;
	public AudioClip bubblePop;
	public AudioClip[] samples; // samples [n-1] is sample n, the n-th row of the words file

	int sampleNumber;

	public void playBeep(){
		play (beep);
	}

	public void setSampleNumber(int n){
		sampleNumber = n;
	}

	public void playSample(){
		play (samples [sampleNumber - 1]);
	}

	public void playBubblePopSound(){
		play (bubblePop);
	}

	void play(AudioClip clip){
		AudioSource source = GetComponent<AudioSource> ();
		source.clip = clip;
		source.Play ();
	}
}

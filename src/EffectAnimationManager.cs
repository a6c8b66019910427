using UnityEngine;

public class EffectAnimationManager : MonoBehaviour {

	public Animation[] EffectAnimations;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void PlayEA(uint Index)
	{
		// An index past the array is ignored without playing anything.
		if(Index < EffectAnimations.Length)
		{
			EffectAnimations[Index].Play();

			// The sound is optional; animations with no audio source play silently.
			AudioSource _AudioSource = EffectAnimations[Index].audio;
	
			if(_AudioSource != null)
			{
				_AudioSource.Play();
			}
		}
	}
}

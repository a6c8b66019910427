/*
 * Plays card and character effect animations, each chosen by an index into an
 * EffectAnimationManager's EffectAnimations list, by starting coroutines that switch the effect's
 * object on, play it and its audio, then switch it off after a fixed wait. GenerateCardEffects2
 * clones three of the inspector-set managers under this object into the hidden _2 fields, which
 * the _2 play methods need set first. Hold effects run in three stages: an opening clip from
 * CharAnimation at index Level*2+1, a looping clip from the hold manager at Level, and a closing
 * clip from CharAnimation at Level*2. A table of stop times lets a stop issued during the opening
 * keep the loop from starting.
 */
using UnityEngine;
using System.Collections;

public class EffectManager : MonoBehaviour {
	
	public EffectAnimationManager CardAnimation0_1;
	public EffectAnimationManager CardAnimation45;
	public EffectAnimationManager CardAnimation90_1;
	public EffectAnimationManager CardAnimation135;
	public EffectAnimationManager CharAnimation;
	public EffectAnimationManager CharAnimationHold_1;
	
	[HideInInspector]
	public EffectAnimationManager CardAnimation0_2;
	[HideInInspector]
	public EffectAnimationManager CardAnimation90_2;
	[HideInInspector]
	public EffectAnimationManager CharAnimationHold_2;
	
	// When each hold effect was last stopped, so a start still in its opening does not turn it on.
	private Hashtable m_HoldStopTime = new Hashtable();
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void GenerateCardEffects2(){
		if(CardAnimation0_1!=null){
			GameObject effect = Instantiate(CardAnimation0_1.gameObject,CardAnimation0_1.transform.position,CardAnimation0_1.transform.rotation) as GameObject;
			effect.transform.parent = transform;
			CardAnimation0_2 = effect.GetComponent<EffectAnimationManager>();
		}
		if(CardAnimation90_1!=null){
			GameObject effect = Instantiate(CardAnimation90_1.gameObject,CardAnimation90_1.transform.position,CardAnimation90_1.transform.rotation) as GameObject;
			effect.transform.parent = transform;
			CardAnimation90_2 = effect.GetComponent<EffectAnimationManager>();
		}
		if(CharAnimationHold_1!=null){
			GameObject effect = Instantiate(CharAnimationHold_1.gameObject,CharAnimationHold_1.transform.position,CharAnimationHold_1.transform.rotation) as GameObject;
			effect.transform.parent = transform;
			CharAnimationHold_2 = effect.GetComponent<EffectAnimationManager>();
			// The clone was made at the original's position, so after this move the original sits
			// at x -234 with the same y and z, and the two hold effects stand apart.
			CharAnimationHold_1.transform.position = new Vector3(-234,CharAnimationHold_1.transform.position.y,CharAnimationHold_1.transform.position.z);
		}
	}
	
	public void PlayAnimation0_1(int Level){
		// Each public play method switches this object on first, because a coroutine cannot be
		// started on an inactive object.
		gameObject.active = true;
		StartCoroutine(PlayAnimation(CardAnimation0_1,Level));
	}
	
	public void PlayAnimation45(int Level){
		gameObject.active = true;
		StartCoroutine(PlayAnimation(CardAnimation45,Level));
	}
	
	public void PlayAnimation90_1(int Level){
		gameObject.active = true;
		StartCoroutine(PlayAnimation(CardAnimation90_1,Level));
	}
	
	public void PlayAnimation135(int Level){
		gameObject.active = true;
		StartCoroutine(PlayAnimation(CardAnimation135,Level));
	}
	
	public void PlayCharAnimation(int Level){
		gameObject.active = true;
		StartCoroutine(PlayAnimation(CharAnimation,Level));
	}
	
	public void PlayCharAnimationHold_1(int Level){
		gameObject.active = true;
		StartCoroutine(PlayAnimation(CharAnimationHold_1,Level));
	}
	
	public void PlayAnimation0_2(int Level){
		gameObject.active = true;
		StartCoroutine(PlayAnimation(CardAnimation0_2,Level));
	}
	
	public void PlayAnimation90_2(int Level){
		gameObject.active = true;
		StartCoroutine(PlayAnimation(CardAnimation90_2,Level));
	}
	
	public void PlayCharAnimationHold_2(int Level){
		gameObject.active = true;
		StartCoroutine(PlayAnimation(CharAnimationHold_2,Level));
	}
	
	/// <summary>
	/// The effect is switched off 3 seconds after starting, whatever its length; if the same level
	/// is played again within those 3 seconds, the earlier coroutine still switches it off at its
	/// own 3-second mark.
	/// </summary>
	IEnumerator PlayAnimation(EffectAnimationManager TargetEAM,int Level){
		TargetEAM.EffectAnimations[Level].gameObject.SetActiveRecursively(true);
		TargetEAM.EffectAnimations[Level].Play();
		
		//Effect audio
		AudioSource AS = TargetEAM.EffectAnimations[Level].audio;
		if(AS!=null){AS.Play();}
		//Effect audio
		
		yield return new WaitForSeconds(3);
		TargetEAM.EffectAnimations[Level].gameObject.SetActiveRecursively(false);
	}
	
	public void StartAnimationHold_1(int Level){
		gameObject.active = true;
		StartCoroutine(StartAnimation(CharAnimation,CharAnimationHold_1,Level));
	}
	
	public void StartAnimationHold_2(int Level){
		gameObject.active = true;
		StartCoroutine(StartAnimation(CharAnimation,CharAnimationHold_2,Level));
	}
	
	IEnumerator StartAnimation(EffectAnimationManager EAMStart,EffectAnimationManager EAMLoop,int Level){
		float StartTime = Time.time;
		// CharAnimation is shared by both holds, so the opening clip is moved to the loop's
		// position each time to appear where the loop will play.
		EAMStart.gameObject.transform.position = EAMLoop.gameObject.transform.position;
		
		// The opening and closing clips sit in pairs per level: Level 0 opens with index 1 and
		// closes with index 0, Level 2 opens with 5 and closes with 4.
		EAMStart.EffectAnimations[Level*2+1].gameObject.SetActiveRecursively(true);
		EAMStart.EffectAnimations[Level*2+1].Play();
		
		//Effect audio
		AudioSource AS = EAMStart.EffectAnimations[Level*2+1].audio;
		if(AS!=null){AS.Play();}
		//Effect audio
		
		yield return new WaitForSeconds(0.5f);
		
		//Effect audio
		if(AS!=null){AS.Stop();}
		//Effect audio
		
		EAMStart.EffectAnimations[Level*2+1].gameObject.SetActiveRecursively(false);
		
		// The loop effect is turned on here and stays on until StopAnimation turns it off; a stop
		// during the opening half second leaves it off.
		if(m_HoldStopTime.ContainsKey(EAMLoop) && (float)m_HoldStopTime[EAMLoop] >= StartTime){yield break;}
		EAMLoop.EffectAnimations[Level].gameObject.SetActiveRecursively(true);
		EAMLoop.EffectAnimations[Level].Play();
		
		//Effect audio
		AudioSource AS2 = EAMLoop.EffectAnimations[Level].audio;
		if(AS2!=null){AS2.Play();}
		//Effect audio
	}
	
	public void StopAnimationHold_1(int Level){
		gameObject.active = true;
		StartCoroutine(StopAnimation(CharAnimation,CharAnimationHold_1,Level));
	}
	
	public void StopAnimationHold_2(int Level){
		gameObject.active = true;
		StartCoroutine(StopAnimation(CharAnimation,CharAnimationHold_2,Level));
	}
	
	IEnumerator StopAnimation(EffectAnimationManager EAMEnd,EffectAnimationManager EAMLoop,int Level){
		// The stop time is recorded before anything else so a pending StartAnimation can compare
		// it with its own start: a start at 10.0 and a stop at 10.2 give 10.2 >= 10.0 and the loop
		// stays off, while a stop at 9.0 from an earlier hold lets it play.
		m_HoldStopTime[EAMLoop] = Time.time;
		EAMEnd.gameObject.transform.position = EAMLoop.gameObject.transform.position;
		
		//Effect audio
		AudioSource AS = EAMLoop.EffectAnimations[Level].audio;
		if(AS!=null){AS.Stop();}
		//Effect audio
		
		EAMLoop.EffectAnimations[Level].gameObject.SetActiveRecursively(false);
		
		EAMEnd.EffectAnimations[Level*2].gameObject.SetActiveRecursively(true);
		EAMEnd.EffectAnimations[Level*2].Play();
		// The closing clip is switched off after a fixed 2 seconds.
		yield return new WaitForSeconds(2);
		EAMEnd.EffectAnimations[Level*2].gameObject.SetActiveRecursively(false);
	}
}

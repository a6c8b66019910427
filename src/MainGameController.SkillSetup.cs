/*
 * Builds the on-screen effect object for a tactic skill on the player or enemy side, and runs one
 * timed two-step effect. SetupSkill maps a SkillID to a prefab path and instantiates that prefab.
 * It reads the prefab's EffectAnimationManager, fills extra animation slots by cloning a source
 * slot's parent object and moving each clone under the new root, and shifts pieces to
 * side-specific coordinates. It then deactivates the whole tree and hands the manager back for
 * later playback. DelayMartialGodEffect picks m_PlayerSkillManager or m_EnemySkillManager by
 * IsPlayer and plays slot 6, then slot 5. Slot numbers refer to the EffectAnimations of the prefab
 * a case loads, so they are only valid for that prefab.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public partial class MainGameController :GamePanelManagerBase {
	/// <summary>
	/// Coroutine, so it only advances when run through StartCoroutine. It expects the chosen side's
	/// manager to have entries at slots 5 and 6.
	/// </summary>
	private IEnumerator DelayMartialGodEffect(bool IsPlayer) {
		
		if(IsPlayer) {
			// Slot 6's object is activated before PlayEA so it is active and visible while it
			// plays.
			m_PlayerSkillManager.EffectAnimations[6].gameObject.SetActiveRecursively(true);
			m_PlayerSkillManager.PlayEA(6);
		}
		else {
			m_EnemySkillManager.EffectAnimations[6].gameObject.SetActiveRecursively(true);
			m_EnemySkillManager.PlayEA(6);
		}
		
		// WaitForSeconds counts scaled game time, so a Time.timeScale of 0.5 stretches this gap to
		// 8 real seconds. If the coroutine is stopped during the wait, slot 6 stays active and
		// slot 5 never plays.
		yield return new WaitForSeconds(4);
		if(IsPlayer) {
			// Slot 6 is switched off before slot 5 is switched on, so the two effects are never
			// shown together on this side.
			m_PlayerSkillManager.EffectAnimations[6].gameObject.SetActiveRecursively(false);
			m_PlayerSkillManager.EffectAnimations[5].gameObject.SetActiveRecursively(true);
			m_PlayerSkillManager.PlayEA(5);
		}
		else {
			m_EnemySkillManager.EffectAnimations[6].gameObject.SetActiveRecursively(false);
			m_EnemySkillManager.EffectAnimations[5].gameObject.SetActiveRecursively(true);
			m_EnemySkillManager.PlayEA(5);
		}
	}
	
	/// <summary>
	/// Returns the prefab's EffectAnimationManager with its root already inactive, so the caller
	/// must reactivate the tree before playing. For any SkillID with no case below, including 0 and
	/// anything above 15, nothing is instantiated and null is returned. Each case casts the loaded
	/// asset to GameObject, so the asset at that path must be a GameObject prefab.
	/// </summary>
	private EffectAnimationManager SetupSkill(bool IsPlayer, uint SkillID) {
		// Stays null unless a case below matches.
		EffectAnimationManager _skillManager = null;
		switch(SkillID) {
			case 3: {
				// Player side moves the whole root to x -234 and keeps the prefab's y and z. Enemy
				// side leaves the prefab's own position.
				GameObject _skillGO = (GameObject)GameObject.Instantiate(Global.LoadLanguage("Exports/Tac_chain"));
				if(IsPlayer) {
					_skillGO.transform.position = new Vector3(-234, _skillGO.transform.position.y,_skillGO.transform.position.z);
				}
				_skillManager = _skillGO.GetComponent<EffectAnimationManager>();
				// The returned object starts hidden.
				_skillGO.SetActiveRecursively(false);
				break;
			}
			case 1: {
				GameObject _skillGO = (GameObject)GameObject.Instantiate(Global.LoadLanguage("Exports/Tac_healing"));
				_skillManager = _skillGO.GetComponent<EffectAnimationManager>();
				
				// Slot 1's parent object is cloned three times to fill slots 2-4, so
				// EffectAnimations must already hold at least 5 entries or this assignment throws.
				// Each slot then points at the Animation found inside its copy.
				_skillManager.EffectAnimations[2] = ((GameObject)GameObject.Instantiate(_skillManager.EffectAnimations[1].transform.parent.gameObject)).GetComponentInChildren<Animation>();
				_skillManager.EffectAnimations[3] = ((GameObject)GameObject.Instantiate(_skillManager.EffectAnimations[1].transform.parent.gameObject)).GetComponentInChildren<Animation>();
				_skillManager.EffectAnimations[4] = ((GameObject)GameObject.Instantiate(_skillManager.EffectAnimations[1].transform.parent.gameObject)).GetComponentInChildren<Animation>();
				
				// A copy made by Instantiate has no parent. Placing it under _skillGO means the
				// SetActiveRecursively calls on _skillGO also hide and show the copies.
				_skillManager.EffectAnimations[2].transform.parent.parent = _skillGO.transform;
				// The reparenting reaches the copy through the found Animation's transform.parent.
				// That works because the Animation in the source slot sits directly under the
				// object that was copied.
				_skillManager.EffectAnimations[3].transform.parent.parent = _skillGO.transform;
				_skillManager.EffectAnimations[4].transform.parent.parent = _skillGO.transform;
				
				if(IsPlayer) {
					// Player side has four targets: slot 0 at (-234, -320), then the three copies
					// in a row 87 units apart at x 567, 654 and 741, all at y -320.
					_skillManager.EffectAnimations[0].transform.parent.position = new Vector3(-234, -320,_skillManager.EffectAnimations[0].transform.parent.position.z);
					_skillManager.EffectAnimations[2].transform.parent.position = new Vector3(567, -320,_skillManager.EffectAnimations[2].transform.parent.position.z);
					_skillManager.EffectAnimations[3].transform.parent.position = new Vector3(654, -320,_skillManager.EffectAnimations[3].transform.parent.position.z);
					_skillManager.EffectAnimations[4].transform.parent.position = new Vector3(741, -320,_skillManager.EffectAnimations[4].transform.parent.position.z);
				}
				else {
					 // Enemy side moves slot 1, not slot 0, to x 480, and the copies continue its
					 // row: 480 + 87 = 567, + 87 = 654, + 87 = 741, all at y 230. Slot 0 keeps its
					 // prefab position.
					 _skillManager.EffectAnimations[1].transform.parent.position = new Vector3(480, 230,_skillManager.EffectAnimations[1].transform.parent.position.z);
					_skillManager.EffectAnimations[2].transform.parent.position = new Vector3(567, 230,_skillManager.EffectAnimations[2].transform.parent.position.z);
					_skillManager.EffectAnimations[3].transform.parent.position = new Vector3(654, 230,_skillManager.EffectAnimations[3].transform.parent.position.z);
					_skillManager.EffectAnimations[4].transform.parent.position = new Vector3(741, 230,_skillManager.EffectAnimations[4].transform.parent.position.z);
				}
				
				// Runs after the reparenting, so the copies are hidden along with the root.
				_skillGO.SetActiveRecursively(false);
				break;
			}
			case 2: {
				GameObject _skillGO = (GameObject)GameObject.Instantiate(Global.LoadLanguage("Exports/Tac_crazybattle"));
				_skillManager = _skillGO.GetComponent<EffectAnimationManager>();
				//因為第一和第二個同一個Parent吃同一個variable,所以變成第一個會重新生成一個相同Parent而且Animation吃新的
				//其他也是相同道理
				_skillManager.EffectAnimations[1] = ((GameObject)GameObject.Instantiate(_skillManager.EffectAnimations[0].transform.parent.gameObject)).GetComponentInChildren<Animation>();
				_skillManager.EffectAnimations[2] = ((GameObject)GameObject.Instantiate(_skillManager.EffectAnimations[0].transform.parent.gameObject)).GetComponentInChildren<Animation>();
				_skillManager.EffectAnimations[3] = ((GameObject)GameObject.Instantiate(_skillManager.EffectAnimations[0].transform.parent.gameObject)).GetComponentInChildren<Animation>();
				_skillManager.EffectAnimations[4] = ((GameObject)GameObject.Instantiate(_skillManager.EffectAnimations[0].transform.parent.gameObject)).GetComponentInChildren<Animation>();
				
				_skillManager.EffectAnimations[1].transform.parent.parent = _skillGO.transform;
				_skillManager.EffectAnimations[2].transform.parent.parent = _skillGO.transform;
				_skillManager.EffectAnimations[3].transform.parent.parent = _skillGO.transform;
				_skillManager.EffectAnimations[4].transform.parent.parent = _skillGO.transform;
				
				// Second group: slot 5 is cloned into slots 6-9.
				_skillManager.EffectAnimations[6] = ((GameObject)GameObject.Instantiate(_skillManager.EffectAnimations[5].transform.parent.gameObject)).GetComponentInChildren<Animation>();
				_skillManager.EffectAnimations[7] = ((GameObject)GameObject.Instantiate(_skillManager.EffectAnimations[5].transform.parent.gameObject)).GetComponentInChildren<Animation>();
				_skillManager.EffectAnimations[8] = ((GameObject)GameObject.Instantiate(_skillManager.EffectAnimations[5].transform.parent.gameObject)).GetComponentInChildren<Animation>();
				_skillManager.EffectAnimations[9] = ((GameObject)GameObject.Instantiate(_skillManager.EffectAnimations[5].transform.parent.gameObject)).GetComponentInChildren<Animation>();
				
				_skillManager.EffectAnimations[6].transform.parent.parent = _skillGO.transform;
				_skillManager.EffectAnimations[7].transform.parent.parent = _skillGO.transform;
				_skillManager.EffectAnimations[8].transform.parent.parent = _skillGO.transform;
				_skillManager.EffectAnimations[9].transform.parent.parent = _skillGO.transform;
				
				// Third group: slot 10 is cloned into slots 11-14.
				_skillManager.EffectAnimations[11] = ((GameObject)GameObject.Instantiate(_skillManager.EffectAnimations[10].transform.parent.gameObject)).GetComponentInChildren<Animation>();
				_skillManager.EffectAnimations[12] = ((GameObject)GameObject.Instantiate(_skillManager.EffectAnimations[10].transform.parent.gameObject)).GetComponentInChildren<Animation>();
				_skillManager.EffectAnimations[13] = ((GameObject)GameObject.Instantiate(_skillManager.EffectAnimations[10].transform.parent.gameObject)).GetComponentInChildren<Animation>();
				_skillManager.EffectAnimations[14] = ((GameObject)GameObject.Instantiate(_skillManager.EffectAnimations[10].transform.parent.gameObject)).GetComponentInChildren<Animation>();
				
				_skillManager.EffectAnimations[11].transform.parent.parent = _skillGO.transform;
				_skillManager.EffectAnimations[12].transform.parent.parent = _skillGO.transform;
				_skillManager.EffectAnimations[13].transform.parent.parent = _skillGO.transform;
				_skillManager.EffectAnimations[14].transform.parent.parent = _skillGO.transform;
				
				// Fourth group: slot 15 is cloned into slots 16-19.
				_skillManager.EffectAnimations[16] = ((GameObject)GameObject.Instantiate(_skillManager.EffectAnimations[15].transform.parent.gameObject)).GetComponentInChildren<Animation>();
				_skillManager.EffectAnimations[17] = ((GameObject)GameObject.Instantiate(_skillManager.EffectAnimations[15].transform.parent.gameObject)).GetComponentInChildren<Animation>();
				_skillManager.EffectAnimations[18] = ((GameObject)GameObject.Instantiate(_skillManager.EffectAnimations[15].transform.parent.gameObject)).GetComponentInChildren<Animation>();
				_skillManager.EffectAnimations[19] = ((GameObject)GameObject.Instantiate(_skillManager.EffectAnimations[15].transform.parent.gameObject)).GetComponentInChildren<Animation>();
				
				_skillManager.EffectAnimations[16].transform.parent.parent = _skillGO.transform;
				_skillManager.EffectAnimations[17].transform.parent.parent = _skillGO.transform;
				_skillManager.EffectAnimations[18].transform.parent.parent = _skillGO.transform;
				_skillManager.EffectAnimations[19].transform.parent.parent = _skillGO.transform;
				
				
				
				// Nothing in this case moves slots 1-19, so each copy stays at its source's world
				// position. Instantiate keeps the original's position, and setting
				// transform.parent keeps the world position. Only slot 20's parent is moved, and
				// only on the player side.
				if(IsPlayer) {				
					_skillManager.EffectAnimations[20].transform.parent.position = new Vector3(-234, -320,_skillManager.EffectAnimations[20].transform.parent.position.z);
				}
				
				_skillGO.SetActiveRecursively(false);
				break;
			}
			case 4: {
				GameObject _skillGO = (GameObject)GameObject.Instantiate(Global.LoadLanguage("Exports/Tac_bigshield"));
				// Same handling as case 3: on the player side the root moves to x -234.
				if(IsPlayer) {
					_skillGO.transform.position = new Vector3(-234, _skillGO.transform.position.y,_skillGO.transform.position.z);
				}
				_skillManager = _skillGO.GetComponent<EffectAnimationManager>();
				_skillGO.SetActiveRecursively(false);
				break;
			}
			case 5: {
				GameObject _skillGO = (GameObject)GameObject.Instantiate(Global.LoadLanguage("Exports/Tac_stealsky"));
				_skillManager = _skillGO.GetComponent<EffectAnimationManager>();
				// On the enemy side, slot 0's own transform moves to x 1194 and slot 1's to x
				// -234. Here the Animation objects move themselves, not their parents.
				if(!IsPlayer) {
					_skillManager.EffectAnimations[0].transform.position = new Vector3(1194, _skillManager.EffectAnimations[0].transform.position.y,_skillManager.EffectAnimations[0].transform.position.z);
					_skillManager.EffectAnimations[1].transform.position = new Vector3(-234, _skillManager.EffectAnimations[1].transform.position.y,_skillManager.EffectAnimations[1].transform.position.z);
				}
				_skillGO.SetActiveRecursively(false);
				break;
			}
			case 6: {
				GameObject _skillGO = (GameObject)GameObject.Instantiate(Global.LoadLanguage("Exports/Tac_shout"));
				_skillManager = _skillGO.GetComponent<EffectAnimationManager>();
				
				if(IsPlayer) {
					// On the player side, slot 1's Animation is copied into slot 0, so both slots
					// then refer to the same Animation. The Animation slot 0 held before stays in
					// the tree and is hidden along with the root.
					_skillManager.EffectAnimations[0] = _skillManager.EffectAnimations[1];
				}

				_skillGO.SetActiveRecursively(false);
				break;
			}
			case 7: {//把水打歪
				GameObject _skillGO = (GameObject)GameObject.Instantiate(Global.LoadLanguage("Exports/Tac_backwater"));
				_skillManager = _skillGO.GetComponent<EffectAnimationManager>();
				
				// Two groups: slot 1 is cloned into slots 2-4, and below, slot 6 is cloned into
				// slots 7-9. EffectAnimations therefore needs at least 10 entries.
				_skillManager.EffectAnimations[2] = ((GameObject)GameObject.Instantiate(_skillManager.EffectAnimations[1].transform.parent.gameObject)).GetComponentInChildren<Animation>();
				_skillManager.EffectAnimations[3] = ((GameObject)GameObject.Instantiate(_skillManager.EffectAnimations[1].transform.parent.gameObject)).GetComponentInChildren<Animation>();
				_skillManager.EffectAnimations[4] = ((GameObject)GameObject.Instantiate(_skillManager.EffectAnimations[1].transform.parent.gameObject)).GetComponentInChildren<Animation>();
				
				_skillManager.EffectAnimations[2].transform.parent.parent = _skillGO.transform;
				_skillManager.EffectAnimations[3].transform.parent.parent = _skillGO.transform;
				_skillManager.EffectAnimations[4].transform.parent.parent = _skillGO.transform;
				
				_skillManager.EffectAnimations[7] = ((GameObject)GameObject.Instantiate(_skillManager.EffectAnimations[6].transform.parent.gameObject)).GetComponentInChildren<Animation>();
				_skillManager.EffectAnimations[8] = ((GameObject)GameObject.Instantiate(_skillManager.EffectAnimations[6].transform.parent.gameObject)).GetComponentInChildren<Animation>();
				_skillManager.EffectAnimations[9] = ((GameObject)GameObject.Instantiate(_skillManager.EffectAnimations[6].transform.parent.gameObject)).GetComponentInChildren<Animation>();
				
				_skillManager.EffectAnimations[7].transform.parent.parent = _skillGO.transform;
				_skillManager.EffectAnimations[8].transform.parent.parent = _skillGO.transform;
				_skillManager.EffectAnimations[9].transform.parent.parent = _skillGO.transform;
				
				// Player side: the slot 2-4 copies and the slot 7-9 copies form two rows at x 567,
				// 654 and 741, both at y -320. Slot 5 goes to x -234. Slots 0, 1 and 6 keep their
				// prefab positions.
				if(IsPlayer) {
					_skillManager.EffectAnimations[2].transform.parent.position = new Vector3(567, -320,_skillManager.EffectAnimations[2].transform.parent.position.z);
					_skillManager.EffectAnimations[3].transform.parent.position = new Vector3(654, -320,_skillManager.EffectAnimations[3].transform.parent.position.z);
					_skillManager.EffectAnimations[4].transform.parent.position = new Vector3(741, -320,_skillManager.EffectAnimations[4].transform.parent.position.z);
					
					_skillManager.EffectAnimations[5].transform.parent.position = new Vector3(-234, -320,_skillManager.EffectAnimations[0].transform.parent.position.z);
					_skillManager.EffectAnimations[7].transform.parent.position = new Vector3(567, -320,_skillManager.EffectAnimations[2].transform.parent.position.z);
					_skillManager.EffectAnimations[8].transform.parent.position = new Vector3(654, -320,_skillManager.EffectAnimations[3].transform.parent.position.z);
					_skillManager.EffectAnimations[9].transform.parent.position = new Vector3(741, -320,_skillManager.EffectAnimations[4].transform.parent.position.z);
				}
				else {
					 // Enemy side: slot 0 goes to (-234, -320). Slots 1-4 form a row at y 230 and
					 // slots 6-9 a row at y -320, each at x 480, 567, 654 and 741. Slot 5 keeps
					 // its prefab position.
					 _skillManager.EffectAnimations[0].transform.parent.position = new Vector3(-234, -320,_skillManager.EffectAnimations[0].transform.parent.position.z);
					_skillManager.EffectAnimations[1].transform.parent.position = new Vector3(480, 230,_skillManager.EffectAnimations[1].transform.parent.position.z);
					_skillManager.EffectAnimations[2].transform.parent.position = new Vector3(567, 230,_skillManager.EffectAnimations[2].transform.parent.position.z);
					_skillManager.EffectAnimations[3].transform.parent.position = new Vector3(654, 230,_skillManager.EffectAnimations[3].transform.parent.position.z);
					_skillManager.EffectAnimations[4].transform.parent.position = new Vector3(741, 230,_skillManager.EffectAnimations[4].transform.parent.position.z);
					
					_skillManager.EffectAnimations[6].transform.parent.position = new Vector3(480, -320,_skillManager.EffectAnimations[0].transform.parent.position.z);
					_skillManager.EffectAnimations[7].transform.parent.position = new Vector3(567, -320,_skillManager.EffectAnimations[2].transform.parent.position.z);
					_skillManager.EffectAnimations[8].transform.parent.position = new Vector3(654, -320,_skillManager.EffectAnimations[3].transform.parent.position.z);
					_skillManager.EffectAnimations[9].transform.parent.position = new Vector3(741, -320,_skillManager.EffectAnimations[4].transform.parent.position.z);
				}
				
				_skillGO.SetActiveRecursively(false);
				break;
			}
			case 8: {
				GameObject _skillGO = (GameObject)GameObject.Instantiate(Global.LoadLanguage("Exports/Tac_mosun2"));
				// On the player side the root moves to x -234, as in cases 3 and 4.
				if(IsPlayer) {
					_skillGO.transform.position = new Vector3(-234, _skillGO.transform.position.y,_skillGO.transform.position.z);
				}
				_skillManager = _skillGO.GetComponent<EffectAnimationManager>();
				_skillGO.SetActiveRecursively(false);
				break;
			}
			case 9: {//蛇華符
				GameObject _skillGO = (GameObject)GameObject.Instantiate(Global.LoadLanguage("Exports/Tac_SnakeFlowerFu"));
				// Root moves to x -234 only on the player side.
				if(IsPlayer) {
					_skillGO.transform.position = new Vector3(-234, _skillGO.transform.position.y,_skillGO.transform.position.z);
				}
				_skillManager = _skillGO.GetComponent<EffectAnimationManager>();
				_skillGO.SetActiveRecursively(false);
				break;
			}
			case 10: {//乾坤大挪移
				GameObject _skillGO = (GameObject)GameObject.Instantiate(Global.LoadLanguage("Exports/Tac_changeall_2"));
				_skillManager = _skillGO.GetComponent<EffectAnimationManager>();
				// Only slot 0's own transform moves to x -234, and only for the player. The rest
				// of the prefab stays where it was.
				if(IsPlayer) {
					_skillManager.EffectAnimations[0].transform.position = new Vector3(-234, _skillManager.EffectAnimations[0].transform.position.y,_skillManager.EffectAnimations[0].transform.position.z);
				}
				_skillGO.SetActiveRecursively(false);
				break;
			}
			case 11: {
				GameObject _skillGO = (GameObject)GameObject.Instantiate(Global.LoadLanguage("Exports/Tac_attacktogether"));
				// Root moves to x -234 only on the player side.
				if(IsPlayer) {
					_skillGO.transform.position = new Vector3(-234, _skillGO.transform.position.y,_skillGO.transform.position.z);
				}
				_skillManager = _skillGO.GetComponent<EffectAnimationManager>();
				_skillGO.SetActiveRecursively(false);
				break;
			}
			case 12: {//蓄力
				GameObject _skillGO = (GameObject)GameObject.Instantiate(Global.LoadLanguage("Exports/Tac_reinforcement2"));
				// Cases 12, 13 and 14 shift the root to x -234 when IsPlayer is false. Cases 3, 4,
				// 8, 9, 11 and 15 shift it when IsPlayer is true.
				if(!IsPlayer) {
					_skillGO.transform.position = new Vector3(-234, _skillGO.transform.position.y,_skillGO.transform.position.z);
				}
				_skillManager = _skillGO.GetComponent<EffectAnimationManager>();
				_skillGO.SetActiveRecursively(false);
				break;
			}
			case 13: {//破盾
				GameObject _skillGO = (GameObject)GameObject.Instantiate(Global.LoadLanguage("Exports/Tac_shieldBreak"));
				// Root moves to x -234 only on the enemy side, as in case 12.
				if(!IsPlayer) {
					_skillGO.transform.position = new Vector3(-234, _skillGO.transform.position.y,_skillGO.transform.position.z);
				}
				_skillManager = _skillGO.GetComponent<EffectAnimationManager>();
				_skillGO.SetActiveRecursively(false);
				break;
			}
			case 14: {//飢餓
				GameObject _skillGO = (GameObject)GameObject.Instantiate(Global.LoadLanguage("Exports/Tac_hungry"));
				// Root moves to x -234 only on the enemy side, as in cases 12 and 13.
				if(!IsPlayer) {
					_skillGO.transform.position = new Vector3(-234, _skillGO.transform.position.y,_skillGO.transform.position.z);
				}
				_skillManager = _skillGO.GetComponent<EffectAnimationManager>();
				_skillGO.SetActiveRecursively(false);
				break;
			}
			case 15: {//小休
				GameObject _skillGO = (GameObject)GameObject.Instantiate(Global.LoadLanguage("Exports/Tac_rest"));
				// Root moves to x -234 only on the player side.
				if(IsPlayer) {
					_skillGO.transform.position = new Vector3(-234, _skillGO.transform.position.y,_skillGO.transform.position.z);
				}
				_skillManager = _skillGO.GetComponent<EffectAnimationManager>();
				_skillGO.SetActiveRecursively(false);
				break;
			}
	 }
	 // Null here means no case matched the SkillID. Callers that use the result directly, for
	 // example by reading EffectAnimations, will get a NullReferenceException.
	 return _skillManager;
	}
	
	
}

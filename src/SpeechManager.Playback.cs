/*
 * Plays a story script as a queue of stage actions. SpeechPlay clears the previous script and
 * picks, by name, the construct method that fills m_ActionSequence with actions and the two
 * argument lists with their values. That method also adds the keys of the characters, names and
 * backgrounds the script needs. LoadTextures then fills those keys, and the panel enters LOADING.
 * OpeningPlay puts up the starting stage. After that, DoNextAction runs one action at a time,
 * reading arguments through two cursors, and CheckCurrentActionFinish and CheckAllActionFinish say
 * when to go on. Arguments must be queued in the exact order the actions read them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The player half of SpeechManager: state, the objects the prefab binds, and the actions the story
// scripts queue.
public partial class SpeechManager : GamePanelManagerBase
{
	public enum SCENE_POSITION { LEFT, RIGHT }
	public enum ACTION_ID { SAY, CHAR_SHOW, CHAR_HIDE, CHAR_LIGHT_ON, CHAR_LIGHT_OFF, CHAR_BRING_FRONT, CHAR_BRING_BACK, NAME_SHOW, NAME_HIDE, BG_SHOW, BG_HIDE, BLACK_FADE_IN, BLACK_FADE_OUT, ENDING_SHOW, ENDING_HIDE, ENDING_END }
	public enum CHARACTER_STATE { HIDE, BRING_IN, SHOW, BRING_OUT }
	/// <summary>
	/// SpeechPlay sets LOADING, OpeningPlay sets OPENING, and ResetActionStatus sets IDLE.
	/// </summary>
	public enum SPEECH_STATE { IDLE = 0, LOADING, OPENING, PLAYING, ENDED }
	
	// The three parts of one portrait; a null part is hidden.
	public class CharacterTexture
	{
		public Texture2D m_Main;
		public Texture2D m_Left;
		public Texture2D m_Up;
	}
	
	// One line of the dialogue box: its word slots, one character each, left to right.
	[Serializable]
	public class DialogueWordLine
	{
		public List<GameObject> m_ObjWord = new List<GameObject>();
	}
	
	// Bound by the prefab
	public DialogueWordLine[] m_ObjDialogueWordLine;
	public GameObject m_ObjTextNext;
	public GameObject m_ObjCharLeft, m_ObjCharRight;
	public GameObject m_ObjCharLeftWhole, m_ObjCharRightWhole;
	public GameObject m_ObjCharLeftMain, m_ObjCharLeftLeft, m_ObjCharLeftUp;
	public GameObject m_ObjCharRightMain, m_ObjCharRightLeft, m_ObjCharRightUp;
	public GameObject m_ObjNameLeft, m_ObjNameRight;
	public GameObject m_ObjBackground;
	public GameObject m_ObjBlack;
	public GameObject m_ObjEnding;
	public SequenceAnimation m_SeqAniLoading, m_SeqAniOpening, m_SeqAniEnding;
	public AudioSource SoundStory, SoundCharShowHide;
	
	// Script and its arguments, read in queue order
	private SPEECH_STATE m_SpeechState = SPEECH_STATE.IDLE;
	/// <summary>
	/// Each action reads a fixed number of values. SAY and BG_SHOW read one string. CHAR_SHOW and
	/// NAME_SHOW read two uints, the position and then the character id. The other CHAR_ and NAME_
	/// actions read one uint, the position.
	/// </summary>
	private List<ACTION_ID> m_ActionSequence;
	private List<uint> m_ArgListUint32;
	private List<string> m_ArgListString;
	private string m_ActionSequenceName;
	private uint m_ActionIndex;
	private bool m_ActionStarted;
	/// <summary>
	/// Cursors into m_ArgListUint32 and m_ArgListString. Each one moves forward only as an action
	/// reads its value.
	/// </summary>
	private int m_ArgIndexUint32, m_ArgIndexString;
	private float m_UpdateLast, m_UpdateDelay, m_UpdateDelayDefault;
	
	// Saying
	private List<GameObject> m_ObjDialogueWord;
	private string m_SayMsg, m_SayDisplayMsg;
	private uint m_SayIndex, m_SayDisplayIndex, m_SayDisplayLine;
	private bool m_SayWaiting, m_SayFinish, m_SayWaitingIconForward;
	private float m_SayWordDelay;
	
	// Stage
	private Color m_CharLightOnColor, m_CharLightOffColor;
	private string m_BGName, m_StartBGName;
	private uint m_CharIDLeft, m_CharIDRight, m_NameIDLeft, m_NameIDRight, m_StartCharIDLeft, m_StartCharIDRight;
	private CHARACTER_STATE m_CharStateLeft, m_CharStateRight;
	private SCENE_POSITION m_CharActioning;
	private uint m_CharActioningID;
	private float m_CharCoZLower, m_CharCoZUpper;
	private Vector3 m_CharWholeOriginLeft, m_CharWholeOriginRight;
	/// <summary>
	/// Keys are added while the script is built, and LoadTextures replaces each value with the
	/// loaded texture. Looking up an id or name that was never added throws KeyNotFoundException.
	/// </summary>
	private Dictionary<uint, CharacterTexture> m_TextureListChar;
	private Dictionary<uint, Texture> m_TextureListName;
	private Dictionary<string, Texture> m_TextureListBg;
	
	// Plays the story script of that name; a name with no script finishes at once.
	public void SpeechPlay(string Name)
	{
		// Without these clears, a second play would run the previous script's leftover actions and
		// keep its textures. A start id of 0 or an empty start name means nothing is shown at the
		// opening.
		m_ActionSequence.Clear(); m_ArgListUint32.Clear(); m_ArgListString.Clear();
		m_TextureListChar.Clear(); m_TextureListName.Clear(); m_TextureListBg.Clear();
		m_StartCharIDLeft = 0; m_StartCharIDRight = 0; m_StartBGName = string.Empty;
		m_ActionSequenceName = Name;
		switch(Name)
		{
		case "0014": SpeechConstruct0014(); break;
		case "0014e": SpeechConstruct0014e(); break;
		case "0015": SpeechConstruct0015(); break;
		// An unknown name hands control straight back to the scene manager. The panel is never
		// shown and nothing is loaded.
		default:
			mySceneManager.FinishSpeech();
			return;
		}
		// These steps run after the construct call because LoadTextures needs the keys it added.
		// ScreenClear also hides every stage part before loading starts.
		gameObject.SetActiveRecursively(true);
		ScreenClear();
		ResetActionStatus();
		LoadTextures();
		Global.SetBlockInput(false);
		m_SeqAniLoading.Play();
		m_SpeechState = SPEECH_STATE.LOADING;
	}
	
	private void LoadTextures()
	{
		// The keys are copied first because assigning values while enumerating Keys would
		// invalidate the enumerator.
		foreach(uint CharID in new List<uint>(m_TextureListChar.Keys))
		{
			// Character id leads to a character table row, then its TextureID, then a texture
			// table row that holds the three icon names.
			SangokuCharacterTexture tTexture = Global.g_SettingsCharTexture[Convert.ToInt32(Global.g_SettingsChar[Convert.ToInt32(CharID)].TextureID)];
			CharacterTexture tCharTexture = new CharacterTexture();
			tCharTexture.m_Main = LoadCharacterPart(tTexture.MainIcon);
			tCharTexture.m_Left = LoadCharacterPart(tTexture.LeftIcon);
			tCharTexture.m_Up = LoadCharacterPart(tTexture.TopIcon);
			m_TextureListChar[CharID] = tCharTexture;
		}
		foreach(uint CharID in new List<uint>(m_TextureListName.Keys))
		{
			m_TextureListName[CharID] = Global.LoadLanguage("Textures/BigName/" + Global.g_SettingsChar[Convert.ToInt32(CharID)].NameTexture);
		}
		foreach(string BGName in new List<string>(m_TextureListBg.Keys))
		{
			m_TextureListBg[BGName] = Global.LoadCommon("Textures/StoryBg/" + BGName);
		}
	}
	
	private Texture2D LoadCharacterPart(string Icon)
	{
		// "NONE" marks a portrait without that part.
		return (Icon == "NONE" ? null : Global.LoadCommon("Textures/BigChar/" + Icon) as Texture2D);
	}
	
	// Loading has ended: set up the opening stage and play the opening.
	public void OpeningPlay()
	{
		// These start values come from the construct method. Character id 0 and an empty name both
		// mean none, so 0 cannot be a starting character.
		if(m_StartBGName != string.Empty)
		{
			DoBackgroundShow(m_StartBGName);
		}
		if(m_StartCharIDLeft != 0)
		{
			DoCharacterShow(SCENE_POSITION.LEFT, m_StartCharIDLeft);
		}
		if(m_StartCharIDRight != 0)
		{
			DoCharacterShow(SCENE_POSITION.RIGHT, m_StartCharIDRight);
		}
		// The story sound always starts at full volume, whatever volume it was left at before.
		SoundStory.volume = 1f;
		SoundStory.Play();
		m_SeqAniOpening.Play();
		m_SpeechState = SPEECH_STATE.OPENING;
	}
	
	// Hides every part of the stage.
	public void ScreenClear()
	{
		for(int i = 0; i < m_ObjDialogueWord.Count; ++ i)
		{
			m_ObjDialogueWord[i].SetActiveRecursively(false);
		}
		// Unbound objects are skipped. The ending animation's object is hidden here and turned on
		// again only by ENDING_END.
		GameObject[] tObjs = { m_ObjTextNext, m_ObjCharLeft, m_ObjCharRight, m_ObjNameLeft, m_ObjNameRight, m_ObjBackground, m_ObjBlack, m_ObjEnding, m_SeqAniEnding.gameObject };
		foreach(GameObject tObj in tObjs)
		{
			if(tObj != null)
			{
				tObj.SetActiveRecursively(false);
			}
		}
		// An id of 0 and an empty name mean nobody on that side and no background.
		m_CharStateLeft = CHARACTER_STATE.HIDE; m_CharStateRight = CHARACTER_STATE.HIDE;
		m_CharIDLeft = 0; m_CharIDRight = 0;
		m_NameIDLeft = 0; m_NameIDRight = 0;
		m_BGName = string.Empty;
	}
	
	// Back to the first action of the script, nothing said yet.
	public void ResetActionStatus()
	{
		m_ActionIndex = 0; m_ActionStarted = false;
		m_ArgIndexUint32 = 0; m_ArgIndexString = 0;
		m_SayMsg = string.Empty; m_SayDisplayMsg = string.Empty;
		m_SayIndex = 0; m_SayDisplayIndex = 0; m_SayDisplayLine = 0;
		// m_SayFinish starts true and m_SayWaiting false, so no message is in progress.
		m_SayWaiting = false; m_SayFinish = true;
		m_SpeechState = SPEECH_STATE.IDLE;
		SetUpdateDelay(m_UpdateDelayDefault);
	}
	
	// Starts the action after the current one (the first one on the first call).
	private void DoNextAction()
	{
		// After ResetActionStatus, the first call runs action 0 and only sets the flag. Each later
		// call moves to the next index before running it.
		if(m_ActionStarted)
		{
			m_ActionIndex ++;
		}
		m_ActionStarted = true;
		SetUpdateDelay(m_UpdateDelayDefault);
		// The index is not checked against the count. CheckAllActionFinish is what reports that
		// the last action has been reached.
		switch(m_ActionSequence[Convert.ToInt32(m_ActionIndex)])
		{
		// Post-increment reads the value at the cursor and then advances it. Arguments are
		// therefore used in the order they were queued.
		case ACTION_ID.SAY: DoSay(m_ArgListString[m_ArgIndexString ++]); break;
		// C# evaluates arguments left to right, so the position is read before the character id.
		// For example, uint values [1, 7] show character 7 on the right.
		case ACTION_ID.CHAR_SHOW: DoCharacterShow(NextArgPosition(), m_ArgListUint32[m_ArgIndexUint32 ++]); break;
		case ACTION_ID.CHAR_HIDE: DoCharacterHide(NextArgPosition()); break;
		case ACTION_ID.CHAR_LIGHT_ON: DoCharacterLight(NextArgPosition(), m_CharLightOnColor); break;
		case ACTION_ID.CHAR_LIGHT_OFF: DoCharacterLight(NextArgPosition(), m_CharLightOffColor); break;
		case ACTION_ID.CHAR_BRING_FRONT: DoCharacterDepth(NextArgPosition(), m_CharCoZUpper); break;
		case ACTION_ID.CHAR_BRING_BACK: DoCharacterDepth(NextArgPosition(), m_CharCoZLower); break;
		case ACTION_ID.NAME_SHOW: DoNameShow(NextArgPosition(), m_ArgListUint32[m_ArgIndexUint32 ++]); break;
		case ACTION_ID.NAME_HIDE: DoNameHide(NextArgPosition()); break;
		case ACTION_ID.BG_SHOW: DoBackgroundShow(m_ArgListString[m_ArgIndexString ++]); break;
		case ACTION_ID.BG_HIDE:
			m_ObjBackground.SetActiveRecursively(false);
			m_BGName = string.Empty;
			break;
		case ACTION_ID.BLACK_FADE_IN: PanelShow(m_ObjBlack, true); break;
		case ACTION_ID.BLACK_FADE_OUT: PanelShow(m_ObjBlack, false); break;
		case ACTION_ID.ENDING_SHOW: PanelShow(m_ObjEnding, true); break;
		case ACTION_ID.ENDING_HIDE: PanelShow(m_ObjEnding, false); break;
		case ACTION_ID.ENDING_END:
			m_SeqAniEnding.gameObject.SetActiveRecursively(true);
			m_SeqAniEnding.Play();
			break;
		}
	}
	
	/// <summary>
	/// A uint cast to SCENE_POSITION: 0 is LEFT and 1 is RIGHT. Other values are not rejected, and
	/// every getter below treats anything but LEFT as the right side.
	/// </summary>
	private SCENE_POSITION NextArgPosition()
	{
		return (SCENE_POSITION)m_ArgListUint32[m_ArgIndexUint32 ++];
	}
	
	/// <summary>
	/// An unstarted queue counts as finished so that the first action can begin. Light, depth, name
	/// and background actions finish in the same frame they start.
	/// </summary>
	private bool CheckCurrentActionFinish()
	{
		if(!m_ActionStarted)
		{
			return true;
		}
		switch(m_ActionSequence[Convert.ToInt32(m_ActionIndex)])
		{
		case ACTION_ID.SAY: return m_SayFinish && !m_SayWaiting;
		// Depends on m_CharActioning, which DoCharacterHide sets to the side it acted on.
		case ACTION_ID.CHAR_SHOW: return GetCharState(m_CharActioning) == CHARACTER_STATE.SHOW;
		case ACTION_ID.CHAR_HIDE: return GetCharState(m_CharActioning) == CHARACTER_STATE.HIDE;
		case ACTION_ID.BLACK_FADE_IN:
		case ACTION_ID.BLACK_FADE_OUT: return !m_ObjBlack.GetComponent<UIPanel>().IsTransitioning;
		case ACTION_ID.ENDING_SHOW:
		case ACTION_ID.ENDING_HIDE: return !m_ObjEnding.GetComponent<UIPanel>().IsTransitioning;
		case ACTION_ID.ENDING_END: return !m_SeqAniEnding.IsPlaying();
		}
		return true;
	}
	
	private bool CheckAllActionFinish()
	{
		// With 5 actions, the script is done only once action 4 has started and its own check
		// passes.
		return m_ActionStarted && m_ActionIndex + 1 >= m_ActionSequence.Count && CheckCurrentActionFinish();
	}
	
	// Waiting for a tap at the end of a page: shows the next-page icon.
	private bool SayWaiting
	{
		get { return m_SayWaiting; }
		// Setting the flag also shows or hides the next-page icon, when that icon is bound.
		set
		{
			m_SayWaiting = value;
			if(m_ObjTextNext != null)
			{
				m_ObjTextNext.SetActiveRecursively(value);
			}
		}
	}
	
	// Tap on a full page: the rest of the message, or the end of it.
	private void SayPageShift()
	{
		SayWaiting = false;
		UpdateSayDisplay();
	}
	
	private void DoCharacterHide(SCENE_POSITION Position)
	{
		// Only a side that is shown or coming in is dismissed. A side already hidden lets
		// CHAR_HIDE finish at once, because m_CharActioning is still set.
		if(GetCharState(Position) == CHARACTER_STATE.SHOW || GetCharState(Position) == CHARACTER_STATE.BRING_IN)
		{
			SoundCharShowHide.Play();
			GetCharacterUIPanel(Position).StartTransition("Dismiss Forward");
			SetCharState(Position, CHARACTER_STATE.BRING_OUT);
		}
		m_CharActioning = Position;
	}
	
	private void DoCharacterLight(SCENE_POSITION Position, Color LightColor)
	{
		// All three parts get the colour, whether or not the current portrait uses them, so each
		// part needs a SimpleSprite.
		GameObject[] tParts = { GetCharacterObjectMain(Position), GetCharacterObjectLeft(Position), GetCharacterObjectUp(Position) };
		foreach(GameObject tPart in tParts)
		{
			tPart.GetComponent<SimpleSprite>().SetColor(LightColor);
		}
	}
	
	/// <summary>
	/// Only depth changes. CHAR_BRING_FRONT uses m_CharCoZUpper and CHAR_BRING_BACK uses
	/// m_CharCoZLower.
	/// </summary>
	private void DoCharacterDepth(SCENE_POSITION Position, float Z)
	{
		Transform tTransform = GetCharacterObject(Position).transform;
		tTransform.localPosition = new Vector3(tTransform.localPosition.x, tTransform.localPosition.y, Z);
	}
	
	private void DoNameShow(SCENE_POSITION Position, uint CharID)
	{
		GameObject tName = (Position == SCENE_POSITION.LEFT ? m_ObjNameLeft : m_ObjNameRight);
		tName.SetActiveRecursively(true);
		// The name texture must have been added to m_TextureListName while the script was built.
		tName.renderer.material.mainTexture = m_TextureListName[CharID];
		tName.GetComponentInChildren<SpriteText>().Text = Global.g_SettingsChar[Convert.ToInt32(CharID)].Name;
		tName.GetComponent<UIPanel>().StartTransition("Bring In Forward");
		if(Position == SCENE_POSITION.LEFT) m_NameIDLeft = CharID; else m_NameIDRight = CharID;
	}
	
	private void DoNameHide(SCENE_POSITION Position)
	{
		(Position == SCENE_POSITION.LEFT ? m_ObjNameLeft : m_ObjNameRight).SetActiveRecursively(false);
		if(Position == SCENE_POSITION.LEFT) m_NameIDLeft = 0; else m_NameIDRight = 0;
	}
	
	private void DoBackgroundShow(string BGName)
	{
		m_ObjBackground.SetActiveRecursively(true);
		// The background name must have been added to m_TextureListBg while the script was built.
		m_ObjBackground.renderer.material.mainTexture = m_TextureListBg[BGName];
		m_BGName = BGName;
	}
	
	// Brings a panel in (on) or out (off); the object goes off only when the dismiss ends.
	private void PanelShow(GameObject PanelObj, bool On)
	{
		if(On)
		{
			PanelObj.SetActiveRecursively(true);
		}
		// Dismissing leaves the object active. The fade and ending actions count as finished only
		// once the panel's IsTransitioning reads false.
		PanelObj.GetComponent<UIPanel>().StartTransition(On ? "Bring In Forward" : "Dismiss Forward");
	}
	
	private void CharacterPartHide(GameObject CharObj)
	{
		CharObj.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// The getters and setters below share one rule: LEFT selects the left field and any other
	/// position selects the right one.
	/// </summary>
	public CHARACTER_STATE GetCharState(SCENE_POSITION Position)
	{
		return (Position == SCENE_POSITION.LEFT ? m_CharStateLeft : m_CharStateRight);
	}
	
	public void SetCharState(SCENE_POSITION Position, CHARACTER_STATE State)
	{
		if(Position == SCENE_POSITION.LEFT) m_CharStateLeft = State; else m_CharStateRight = State;
	}
	
	public uint GetCharID(SCENE_POSITION Position)
	{
		return (Position == SCENE_POSITION.LEFT ? m_CharIDLeft : m_CharIDRight);
	}
	
	public void SetCharID(SCENE_POSITION Position, uint CharID)
	{
		if(Position == SCENE_POSITION.LEFT) m_CharIDLeft = CharID; else m_CharIDRight = CharID;
	}
	
	public GameObject GetCharacterObject(SCENE_POSITION Position)
	{
		return (Position == SCENE_POSITION.LEFT ? m_ObjCharLeft : m_ObjCharRight);
	}
	
	public GameObject GetCharacterObjectWhole(SCENE_POSITION Position)
	{
		return (Position == SCENE_POSITION.LEFT ? m_ObjCharLeftWhole : m_ObjCharRightWhole);
	}
	
	public GameObject GetCharacterObjectMain(SCENE_POSITION Position)
	{
		return (Position == SCENE_POSITION.LEFT ? m_ObjCharLeftMain : m_ObjCharRightMain);
	}
	
	public GameObject GetCharacterObjectLeft(SCENE_POSITION Position)
	{
		return (Position == SCENE_POSITION.LEFT ? m_ObjCharLeftLeft : m_ObjCharRightLeft);
	}
	
	public GameObject GetCharacterObjectUp(SCENE_POSITION Position)
	{
		return (Position == SCENE_POSITION.LEFT ? m_ObjCharLeftUp : m_ObjCharRightUp);
	}
	
	public UIPanel GetCharacterUIPanel(SCENE_POSITION Position)
	{
		return GetCharacterObject(Position).GetComponent<UIPanel>();
	}
}

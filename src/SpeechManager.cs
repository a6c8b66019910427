/*
 * Scripts and plays a story scene as a queue of actions. Each SpeechConstruct method calls builder
 * methods such as Say, CharacterShow and BackgroundShow. These append an ACTION_ID to
 * m_ActionSequence and push its arguments onto m_ArgListUint32 or m_ArgListString, so the
 * arguments must be read back in the order they were appended. The builders also enter each
 * character ID and background name into the texture dictionaries. Update runs a LOADING, OPENING,
 * PLAYING, ENDED state machine; while playing it advances the current action and moves on through
 * DoNextAction whenever that action reports finished. Dialogue is revealed one character slot at a
 * time into word objects grouped by line, and taps turn or complete the page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class SpeechManager : GamePanelManagerBase
{
	// ##SpeechConstruct00## ##Begin##
	private void SpeechConstruct0014() // 洞口之戰2：孫權與張遼決戰
	{
		// Opening
		SetOpeningBackground("bg09");		// 江海平原戰場
		
		// Dialogue
		Say("洞口之戰來到尾聲，雙方總大將一戰定勝負！");
		
		// Each three-argument Say expands into eight queued actions. The opposite side is sent
		// back, dimmed and loses its name, then this side is shown, lit, brought forward and
		// named, and the text comes last.
		Say("張遼你來得正好，我可以報合肥之戰的仇！",SCENE_POSITION.LEFT,80);
		Say("來吧孫權！証明給我看你已非當日的孫權小子！",SCENE_POSITION.RIGHT,65);
		Say("(很強的氣勢，跟合肥之戰時一樣…手也抖震起來了，是因為懼怕嗎?還是來自內心躍躍欲試的衝動?）",SCENE_POSITION.RIGHT,65);
		
		Say("主公！我們來助你！",SCENE_POSITION.LEFT,82);
		Say("我們一起合攻他！",SCENE_POSITION.LEFT,91);
		Say("怎麼樣?還是像上次那樣要部下出手解圍?難道上次一戰之後你怕得連單獨跟人決戰的勇氣也失去了?",SCENE_POSITION.RIGHT,65);
		
		Say("…（我…可是江東猛虎孫堅的兒子…小霸王孫策的弟弟啊…）",SCENE_POSITION.LEFT,80);
		Say("（主公的氣勢…有點異樣…）",SCENE_POSITION.LEFT,82);
		Say("主公，不要受他激將法影響！我們合擊他！",SCENE_POSITION.LEFT,91);
		
		Say("哼！要單挑﹑車輪戰還是圍攻適隨尊便，你們即管一起上吧！",SCENE_POSITION.RIGHT,65);
		
		Say("陸遜﹑徐盛，你們先退到一旁，張遼交給我對付…",SCENE_POSITION.LEFT,80);
		Say("（我不會害怕…我不應該害怕的，對吧?爹…策兄…周瑜…你們雖然已經離開了，但我無時無刻也想起你對我的鼓勵，你們將一切交給我，讓我繼承了你們的遺志…你們的教導，讓我繼承了你們的能力，我不應該害怕…我不需要害怕！）",SCENE_POSITION.LEFT,80);
		
		Say("張遼！我們來單挑！這場戰爭的勝負將繫於你我這場決戰，決一死戰吧！",SCENE_POSITION.LEFT,80);
		
		Say("（主公的眼神…出現前所未有的堅定！那是猛虎一樣的眼神！從前只聽那些前輩說他的父兄是如何的勇猛，我想就是這個樣子了！）",SCENE_POSITION.RIGHT,82);
		Say("主公！上啊！我們把張遼打倒，戰局就穩定了！",SCENE_POSITION.RIGHT,82);
		
		Say("（主公的氣勢很強！跟從前大不同了！）",SCENE_POSITION.RIGHT,91);
		Say("主公！努力啊！",SCENE_POSITION.RIGHT,91);
		
		// Hiding the right side queues both its name hide and its character hide, so the black
		// background opens with only the left character on stage.
		CharacterHide(SCENE_POSITION.RIGHT);
		
		BackgroundShow("bg00");		// 戰場黑背景
		
		// 孫權獨白
		Say("（爹…策兄…周瑜…呂蒙…甘寧…太史慈…即使你們已經逝去了，我也彷彿看到你們也在支持我啊！）",SCENE_POSITION.LEFT,80);
		
		// Consecutive right-side lines use different character IDs, so each one swaps the
		// portrait: DoCharacterShow takes down a shown character whose ID differs before the new
		// one comes in.
		Say("（主公！努力啊！不要忘了我教你的武技！）",SCENE_POSITION.RIGHT,29);
		
		Say("（主公！不要忘了防守啊！堅持下去！勝利就是我們的了！）",SCENE_POSITION.RIGHT,25);
		
		Say("（咳咳…努力…想想對方的弱點，緊記要冷靜！）",SCENE_POSITION.RIGHT,81);
		
		Say("（孫權！給他看一看我們團結的力量！我們東吳正是團結的猛虎集團！）",SCENE_POSITION.RIGHT,79);
		
		Say("（小權！來！這次我們一起打這一個！）",SCENE_POSITION.RIGHT,78);
		
		Say("（小權！我的好兒子！我們一直團結一起在你身邊支持你，整個東吳上下就是你，你就是整個東吳，不用怕，去打敗他，為了東吳的未來，為了在身邊一起支持你的人而戰吧！）",SCENE_POSITION.RIGHT,1);
		
		Say("（爹…各位！我明白了！）",SCENE_POSITION.LEFT,80);
		// The right portrait is hidden before the background switches back, so the next right-side
		// line brings its character in fresh.
		CharacterHide(SCENE_POSITION.RIGHT);
		BackgroundShow("bg09");		// 江海平原戰場
		Say("（小子的眼神不同了…嘿…這才像樣嘛！）",SCENE_POSITION.RIGHT,65);
		
		Say("好個孫權，我對你另眼相看了，將於露出了猛虎的本性，為了尊重你這一個對手，我也要將我壓箱底的本領拿出來！",SCENE_POSITION.RIGHT,65);
		
		Say("喝！",SCENE_POSITION.RIGHT,65);
		Say("孫權！讓我看看猛虎的銳牙利爪吧！",SCENE_POSITION.RIGHT,89);
		
		Say("張遼！看招！",SCENE_POSITION.LEFT,80);
	}
		
	private void SpeechConstruct0014e() // 孫權擊敗張遼
	{
		// Opening
		SetOpeningBackground("bg09");		// 江海平原戰場
		
		// Dialogue
		
		// 混戰２: 孫權擊敗張遼
		Say("…好個孫權…敗在你手上我…我也甘心了…",SCENE_POSITION.RIGHT,89);
		Say("張遼…我的好對手，我會記住你的…",SCENE_POSITION.LEFT,80);		// 孫權獨白
		Say("嘿…嘿…哈哈哈好…！不愧是江東的猛虎…！！",SCENE_POSITION.RIGHT,89);
		Say("我…也會記住你們的…你們的確比我想像中要強多了…是…你們啊…孫權…我看到的是君臣同心…的你們，我一個人…跟整個東吳決戰…哈哈！痛快啊…痛快…咳咳！",SCENE_POSITION.RIGHT,89);
		Say("（這就是…爹說的…）",SCENE_POSITION.LEFT,80);	// 孫權獨白
		Say("這就是我們的力量，我們團結的力量…",SCENE_POSITION.LEFT,80);
		Say("好…三國鼎立，果然…各有千秋…啊…",SCENE_POSITION.RIGHT,89);
		Say("你安息吧！張遼！",SCENE_POSITION.LEFT,80);					// 孫權獨白
		Say("（永別了，好對手…你也是…令我成長的人…）",SCENE_POSITION.LEFT,80);	// 孫權獨白
		Say("哈哈哈！哈哈…咳咳（斷氣）",SCENE_POSITION.RIGHT,89);
		
		// Ending
		CharacterHide(SCENE_POSITION.LEFT);
		CharacterHide(SCENE_POSITION.RIGHT);
		// Both sides are hidden before the background change, so the one-argument narration SAY
		// that follows has no speaker on screen.
		BackgroundShow("bg10");		// 祭祀太史慈
		
		// 洞口之戰戰後事跡
		Say("洞口之戰吳軍雖非大勝，但總算阻止了曹軍的南下計劃，其後蜀國再與魏國決戰，總算為東吳爭取了偏安的時間，不久之後，孫權稱帝，建國號「吳」。");
		
		// 孫權獨白
		Say("（爹，策兄，各位…沒有你們的努力，我也沒有今天。）",SCENE_POSITION.LEFT,80);
		Say("（吳國的建立是由眾多的血與淚水堆積而成的，多謝你們…我的好夥伴…）",SCENE_POSITION.LEFT,80);
		
		Say("主公！我們準備好了，隨時可以出發。",SCENE_POSITION.RIGHT,82);
		Say("好…我們去祭祀我們的好戰友﹑好兄弟…",SCENE_POSITION.LEFT,80);
		Say("啊！主公！還有這些批文，請先簽署核實！",SCENE_POSITION.RIGHT,82);
		Say("是屯田制嗎…郡縣制…好…",SCENE_POSITION.LEFT,80);
		Say("（如果是從前的我看到這些又會怎樣做呢?哈哈…）",SCENE_POSITION.LEFT,80);	// 孫權獨白
		Say("主公?有什麼問題嗎?",SCENE_POSITION.RIGHT,82);
		Say("沒有…沒有。哈～好，簽好了！我們出發吧！",SCENE_POSITION.LEFT,80);
		CharacterHide(SCENE_POSITION.LEFT);
		CharacterHide(SCENE_POSITION.RIGHT);
		// Queues a black fade, the ending display and a second black fade, in that order, between
		// the last dialogue and the closing line.
		EndingBringIn();
		
		// 孫權祭祀眾人
		Say("爹！策兄！周瑜！我來看你們了！",SCENE_POSITION.LEFT,80);
		EndingFinish();
	}
		
	/// <summary>
	/// Sets event_bg as the opening background, then queues one narration line and three spoken
	/// lines; no hide or ending follows, so the sequence ends on its last SAY.
	/// </summary>
	private void SpeechConstruct0015()	// 孫皓暫降西晉
	{
		// Opening
		SetOpeningBackground("event_bg");		// 佔位空白圖片
		
		// 南史
		Say("吳帝孫皓晚年昏庸殘暴，沉溺酒色，殺害忠臣，不少忠良後代因恐懼被殺害而投靠西晉。");
		// 吳志吾粲傳
		Say("吳帝忽然要召我入宮，一定是出了什麼事情，恐怕這次入宮兇多吉少……",SCENE_POSITION.LEFT,73);					// 吾粲孫皓宣見
		Say("主上昏庸，東吳已經時日無多了，為了我家上下的安危……還是投靠羊祜比較好。",SCENE_POSITION.LEFT,73);		// 吾粲暗下決心投降西晉
		Say("西陵的守將叛變了！？這下麻煩了，西陵的防禦是我親自設計，固若金湯，看來這次要我親自出戰！",SCENE_POSITION.RIGHT,84);// 陸抗打仗
	}
	// ##SpeechConstruct00## ##End##

	void Awake()
	{
		// Every active UIButton under this object gets the general button click sound.
		UIButton[] tButtons = this.gameObject.GetComponentsInChildren<UIButton>();
		for(int i = 0; i < tButtons.Length; ++ i)
		{
			tButtons[i].soundOnClick = Global.g_SoundButtonGeneral;
		}
		
		// The story audio source ignores AudioListener.volume, so a global listener volume change
		// does not scale it.
		SoundStory.ignoreListenerVolume = true;
		
		// The builder methods append to these lists, so a SpeechConstruct must run after Awake or
		// it would add to null lists.
		m_ActionSequence = new List<ACTION_ID>();
		m_ArgListUint32 = new List<uint>();
		m_ArgListString = new List<string>();
		
		m_ActionSequenceName = string.Empty;
		
		// Seconds per character slot; UpdateSay divides elapsed time by this to decide how many
		// slots to reveal.
		m_SayWordDelay = 0.1f;
		m_SayWaitingIconForward = true;
		
		// Tints for lit and unlit characters: full white, and half brightness with alpha kept at
		// 1.
		m_CharLightOnColor = new Color(1f, 1f, 1f, 1f);
		m_CharLightOffColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		
		m_BGName = string.Empty;
		
		m_CharIDLeft = 0; m_CharIDRight = 0;
		m_NameIDLeft = 0; m_NameIDRight = 0;
		
		// A zero default delay lets character-show actions chain inside one frame through the loop
		// in Update.
		m_UpdateDelayDefault = 0f;
		
		m_StartCharIDLeft = 0; m_StartCharIDRight = 0;
		m_StartBGName = string.Empty;
		
		m_CharStateLeft = CHARACTER_STATE.HIDE;
		m_CharStateRight = CHARACTER_STATE.HIDE;
		
		m_CharActioning = SCENE_POSITION.LEFT;
		m_CharActioningID = 0;
		
		m_TextureListChar = new Dictionary<uint, CharacterTexture>();
		m_TextureListName = new Dictionary<uint, Texture>();
		m_TextureListBg = new Dictionary<string, Texture>();
		
		m_ObjDialogueWord = new List<GameObject>();
		// Flattens the per-line slots into one list, line after line. A flat index then maps to a
		// line by summing the slot counts of earlier lines, as UpdateSayDisplayWord does.
		for(uint i = 0; i < m_ObjDialogueWordLine.Length; ++ i)
		{
			m_ObjDialogueWord.AddRange(m_ObjDialogueWordLine[i].m_ObjWord);
		}
		
		if(m_ObjCharLeft != null && m_ObjCharRight != null)
		{
			// m_CharCoZLower takes the larger local z of the two character objects and
			// m_CharCoZUpper the smaller. For example, left 5 and right -5 give Lower 5 and Upper
			// -5. Both stay 0 if either object is missing.
			if(m_ObjCharLeft.transform.localPosition.z > m_ObjCharRight.transform.localPosition.z)
			{
				m_CharCoZLower = m_ObjCharLeft.transform.localPosition.z;
				m_CharCoZUpper = m_ObjCharRight.transform.localPosition.z;
			}
			else
			{
				m_CharCoZLower = m_ObjCharRight.transform.localPosition.z;
				m_CharCoZUpper = m_ObjCharLeft.transform.localPosition.z;
			}
		}
		else
		{
			m_CharCoZUpper = 0f;
			m_CharCoZLower = 0f;
		}
		
		if(m_ObjCharLeftWhole != null)
		{
			// Saves each whole-character object's starting local position; CharacterPositionAdjust
			// offsets from these, so repeated adjustments do not accumulate.
			m_CharWholeOriginLeft = new Vector3(
				m_ObjCharLeftWhole.transform.localPosition.x,
				m_ObjCharLeftWhole.transform.localPosition.y,
				m_ObjCharLeftWhole.transform.localPosition.z);
		}
		if(m_ObjCharRightWhole != null)
		{
			m_CharWholeOriginRight = new Vector3(
				m_ObjCharRightWhole.transform.localPosition.x,
				m_ObjCharRightWhole.transform.localPosition.y,
				m_ObjCharRightWhole.transform.localPosition.z);
		}
		
		ResetActionStatus();
	}
	
	void Start()
	{
		ScreenClear();
	}
	
	void Update()
	{
		// LOADING calls OpeningPlay once the loading animation stops. OPENING becomes PLAYING once
		// the opening animation stops. ENDED shuts down and drops to IDLE, which does nothing.
		switch(m_SpeechState)
		{
		case SPEECH_STATE.LOADING:
			if(!m_SeqAniLoading.IsPlaying())
			{
				OpeningPlay();
			}
			break;
		case SPEECH_STATE.OPENING:
			if(m_SeqAniOpening != null && !m_SeqAniOpening.IsPlaying())
			{
				m_SpeechState = SPEECH_STATE.PLAYING;
			}
			break;
		case SPEECH_STATE.PLAYING:
				// Elapsed time since the last processed step. Actions are only processed once it
				// exceeds m_UpdateDelay and unplayed actions remain.
				float TimeDelta = Time.time - m_UpdateLast;
				if(TimeDelta > m_UpdateDelay && m_ActionIndex < m_ActionSequence.Count)
				{
					UpdateAction(TimeDelta);
					if(!CheckAllActionFinish())
					{
						// Finished actions are consumed in a loop, so several zero-delay actions
						// run in one frame. An action that leaves a nonzero delay stops the loop
						// until that delay has passed.
						while(CheckCurrentActionFinish())
						{
							DoNextAction();
							if(CheckAllActionFinish())
							{
								m_SpeechState = SPEECH_STATE.ENDED;
								break;
							}
							if(m_UpdateDelay != 0f)
							{
								break;
							}
						}
					}
					else
					{
						m_SpeechState = SPEECH_STATE.ENDED;
					}
					
					// Reset only when a step ran, so TimeDelta keeps growing across frames where
					// nothing was processed.
					m_UpdateLast = Time.time;
				}
			break;
		case SPEECH_STATE.ENDED:
			// Fades the story audio to volume 0, blocks input and tells the scene manager the
			// speech finished; switching to IDLE makes this run only once.
			FadeAudio.Do(SoundStory, EZAnimation.ANIM_MODE.To, 0f, EZAnimation.linear, 1f, 0f, null, null);
			Global.SetBlockInput(true);
			mySceneManager.FinishSpeech();
			m_SpeechState = SPEECH_STATE.IDLE;
			break;
		}
	}
	
	public void ScreenPressed()
	{
		if(m_SayWaiting)
		{
			// When the page is fully shown, a tap turns the page. While a SAY is still revealing,
			// a tap shows the rest at once. Taps during any other action do nothing.
			SayPageShift();
		}
		else if(m_SpeechState == SPEECH_STATE.PLAYING && m_ActionIndex < m_ActionSequence.Count && m_ActionSequence[Convert.ToInt32(m_ActionIndex)] == ACTION_ID.SAY)
		{
			SaySkip();
		}
	}
	
	public void SkipButtonPressed()
	{
		// Same shutdown as the ENDED state, done immediately whatever the current state or number
		// of remaining actions.
		FadeAudio.Do(SoundStory, EZAnimation.ANIM_MODE.To, 0f, EZAnimation.linear, 1f, 0f, null, null);
		Global.SetBlockInput(true);
		mySceneManager.FinishSpeech();
		m_SpeechState = SPEECH_STATE.IDLE;
	}
	
	private void SetOpeningCharacter(SCENE_POSITION Position, uint CharID)
	{
		switch(Position)
		{
		case SCENE_POSITION.LEFT:
			m_StartCharIDLeft = CharID;
			break;
		case SCENE_POSITION.RIGHT:
			m_StartCharIDRight = CharID;
			break;
		}
		// An empty CharacterTexture is added only for a new ID, so an entry already filled in is
		// kept.
		if(!m_TextureListChar.ContainsKey(CharID))
		{
			m_TextureListChar[CharID] = new CharacterTexture();
		}
	}
	
	private void SetOpeningBackground(string BGName)
	{
		m_StartBGName = BGName;
		// The name becomes a key with a null texture; repeating a name just writes null again.
		m_TextureListBg[BGName] = null;
	}
	
	// ##ActionSequenceAdd00## ##Begin##
	// {{{.Externals:
	
	// Character goes speaking
	private void Say(string Msg)
	{
		// SAY takes one string and no uint. The string list is shared with BG_SHOW, so the order
		// of calls decides which string each action reads.
		m_ActionSequence.Add(ACTION_ID.SAY);
		m_ArgListString.Add(Msg);
	}
	
	// Character on stage
	private void CharacterShow(SCENE_POSITION Position, uint CharID)
	{
		m_ActionSequence.Add(ACTION_ID.CHAR_SHOW);
		// CHAR_SHOW pushes two uints, position first, then character ID.
		m_ArgListUint32.Add((uint)Position);
		m_ArgListUint32.Add(CharID);
		if(!m_TextureListChar.ContainsKey(CharID))
		{
			m_TextureListChar[CharID] = new CharacterTexture();
		}
	}
	
	// Character off stage
	private void CharacterHide(SCENE_POSITION Position)
	{
		// NAME_HIDE is queued ahead of CHAR_HIDE, and each pushes its own copy of the position.
		NameHide(Position);
		m_ActionSequence.Add(ACTION_ID.CHAR_HIDE);
		m_ArgListUint32.Add((uint)Position);
	}
	
	// Character be lighted
	private void CharacterLightOn(SCENE_POSITION Position)
	{
		m_ActionSequence.Add(ACTION_ID.CHAR_LIGHT_ON);
		m_ArgListUint32.Add((uint)Position);
	}
	
	// Character out of light
	private void CharacterLightOff(SCENE_POSITION Position)
	{
		m_ActionSequence.Add(ACTION_ID.CHAR_LIGHT_OFF);
		m_ArgListUint32.Add((uint)Position);
	}
	
	// Character bring in to font
	private void CharacterBringFront(SCENE_POSITION Position)
	{
		m_ActionSequence.Add(ACTION_ID.CHAR_BRING_FRONT);
		m_ArgListUint32.Add((uint)Position);
	}
	
	// Character bring in to back
	private void CharacterBringBack(SCENE_POSITION Position)
	{
		m_ActionSequence.Add(ACTION_ID.CHAR_BRING_BACK);
		m_ArgListUint32.Add((uint)Position);
	}
	
	// Character's name on stage
	private void NameShow(SCENE_POSITION Position, uint CharID)
	{
		m_ActionSequence.Add(ACTION_ID.NAME_SHOW);
		m_ArgListUint32.Add((uint)Position);
		m_ArgListUint32.Add(CharID);
		// Name textures are registered with null values, overwriting any earlier entry for the
		// same ID.
		m_TextureListName[CharID] = null;
	}
	
	// Character's name off stage
	private void NameHide(SCENE_POSITION Position)
	{
		m_ActionSequence.Add(ACTION_ID.NAME_HIDE);
		m_ArgListUint32.Add((uint)Position);
	}
	
	// Background on stage
	private void BackgroundShow(string BGName)
	{
		m_ActionSequence.Add(ACTION_ID.BG_SHOW);
		m_ArgListString.Add(BGName);
		m_TextureListBg[BGName] = null;
	}
	
	// Background off stage
	private void BackgroundHide()
	{
		m_ActionSequence.Add(ACTION_ID.BG_HIDE);
	}
	
	// Daley some time then go on next action
	private void SetUpdateDelay(float Delay)
	{
		// Restarts the delay window from now; Update waits until more than Delay seconds have
		// passed since this time.
		m_UpdateLast = Time.time;
		m_UpdateDelay = Delay;
	}
	
	// Screen from black to show
	private void BlackFadeIn()
	{
		m_ActionSequence.Add(ACTION_ID.BLACK_FADE_IN);
	}
	
	// Screen from show to black
	private void BlackFadeOut()
	{
		m_ActionSequence.Add(ACTION_ID.BLACK_FADE_OUT);
	}
	
	// Ending show
	private void EndingShow()
	{
		m_ActionSequence.Add(ACTION_ID.ENDING_SHOW);
	}
	
	// Ending hide
	private void EndingHide()
	{
		m_ActionSequence.Add(ACTION_ID.ENDING_HIDE);
	}
	
	// === Composition Actions ===
	
	// Character goes speaking with all actions
	private void Say(string Msg, SCENE_POSITION Position, uint CharID)
	{
		// Remove others back
		CharacterBringBack((Position == SCENE_POSITION.LEFT ? SCENE_POSITION.RIGHT : SCENE_POSITION.LEFT));
		// Remove others light
		CharacterLightOff((Position == SCENE_POSITION.LEFT ? SCENE_POSITION.RIGHT : SCENE_POSITION.LEFT));
		// Hide others name
		NameHide((Position == SCENE_POSITION.LEFT ? SCENE_POSITION.RIGHT : SCENE_POSITION.LEFT));
		
		// Show and highlight this one
		CharacterShow(Position, CharID);
		CharacterLightOn(Position);
		CharacterBringFront(Position);
		
		// Speaking
		NameShow(Position, CharID);
		// The SAY is queued last, so the text starts only after the seven staging actions before
		// it have run.
		Say(Msg);
	}
	
	// Bring in ending
	private void EndingBringIn()
	{
		// Fade out black first
		BlackFadeIn();
		EndingShow();
		BlackFadeOut();
	}
	
	// Fly away ending
	private void EndingDismiss()
	{
		// Fade in black first
		BlackFadeIn();
		EndingHide();
		BlackFadeOut();
	}

	// Finish all actions
	private void EndingFinish()
	{
		EndingEnd();
		// With a one-space SAY, UpdateSayDisplay fills a single slot with a space and the page
		// then waits for a tap like any other line.
		Say(" ");
	}
	
	private void EndingEnd()
	{
		m_ActionSequence.Add(ACTION_ID.ENDING_END);
	}
	// === Composition Actions End ===
	
	// }}}.
	// ##ActionsDefine## ##End##
	
	// Base: Update action
	private void UpdateAction(float TimeDelta)
	{
		// Only SAY, CHAR_SHOW and CHAR_HIDE have per-frame work here; every other action ID falls
		// through with nothing done.
		switch(m_ActionSequence[Convert.ToInt32(m_ActionIndex)])
		{
			case ACTION_ID.SAY:
				UpdateSay(TimeDelta);
				break;
			case ACTION_ID.CHAR_SHOW:
				UpdateCharacterShow();
				break;
			case ACTION_ID.CHAR_HIDE:
				UpdateCharacterHide();
				break;
		}
	}
		
		// ##Action_Defines## ##Begin##
	// {{{.EXTERN
	
	// Speak
	private void UpdateSay(float TimeDelta)
	{
		// Msg words displaying, waiting in delay time
		if(!m_SayWaiting)
		{
			if(!m_SayFinish)
			{
				// Slots to reveal for the elapsed time, rounded by Convert: 0.32 s / 0.1 s = 3.2
				// gives 3.
				uint ShiftNum = Convert.ToUInt32((TimeDelta / m_SayWordDelay));
				if(ShiftNum > 0)
				{
					uint MoveToIndex = m_SayDisplayIndex + ShiftNum;
					// Clamps to the last slot and starts waiting. For example, with length 10,
					// index 7 and shift 3, 10 + 1 >= 10, so MoveToIndex becomes 9 and only slots 8
					// and 9 are revealed.
					if(MoveToIndex + 1 >= m_SayDisplayMsg.Length)
					{
						MoveToIndex = Convert.ToUInt32((m_SayDisplayMsg.Length > 0 ? m_SayDisplayMsg.Length - 1 : 0));
						SayWaiting = true;
					}
					ShiftNum = MoveToIndex - m_SayDisplayIndex;
					
					for(int i = 0; i < ShiftNum; ++ i)
					{
						m_SayDisplayIndex ++;
						// A '\n' jump in UpdateSayDisplayWord can push the index past the end.
						// Waiting then starts early and the loop stops.
						if(m_SayDisplayIndex < m_SayDisplayMsg.Length)
						{
							UpdateSayDisplayWord();
						}
						else
						{
							SayWaiting = true;
							break;
						}
					}
				}
			}
		}
		// Waiting for click, light waiting icon on and off
		else
		{
			UpdateSayWaitingIcon();
		}
	}
	
	// Light show and hide waiting icon
	private void UpdateSayWaitingIcon()
	{
		// Alternates two panel transitions, each starting once the previous one has finished, so
		// the next-page icon blinks while a page waits.
		if(m_ObjTextNext != null)
		{
			UIPanel SayWaitingIconPanel = m_ObjTextNext.GetComponent<UIPanel>();
			if(SayWaitingIconPanel && !SayWaitingIconPanel.IsTransitioning)
			{
				if(m_SayWaitingIconForward)
				{
					SayWaitingIconPlay(true);
				}
				else
				{
					SayWaitingIconPlay(false);
				}
			}
		}
	}
	
	private void SayWaitingIconPlay(bool Forward)
	{
		if(m_ObjTextNext != null)
		{
			UIPanel SayWaitingIconPanel = m_ObjTextNext.GetComponent<UIPanel>();
			if(SayWaitingIconPanel)
			{
				if(Forward)
				{
					// The flag flips before the transition starts, so the next call plays the
					// other direction.
					m_SayWaitingIconForward = false;
					SayWaitingIconPanel.StartTransition("Bring In Back");
				}
				else
				{
					m_SayWaitingIconForward = true;
					SayWaitingIconPanel.StartTransition("Bring In Forward");
				}
			}
		}
	}
	
	// Display specified msg
	private void UpdateSayDisplay()
	{
		// Fills one page: it reads characters from m_SayMsg starting at m_SayIndex into the flat
		// slot list, hides every slot and reveals only the first. The rest appear over time
		// through UpdateSay.
		if(m_SayIndex < m_SayMsg.Length && m_ObjDialogueWord.Count > 0)
		{
			uint LineIndex = 0; bool SayNextLine = false; uint Index = 0;
			
			m_SayWaiting = false;
			
			m_SayDisplayIndex = 0; m_SayDisplayLine = 0; m_SayDisplayMsg = string.Empty;
			for(int i = 0; i < m_ObjDialogueWord.Count; ++ i)
			{
				m_ObjDialogueWord[i].SetActiveRecursively(false);
				// When this line's slots are used up, reading moves to the next line and the
				// newline flag clears.
				if(Index >= m_ObjDialogueWordLine[LineIndex].m_ObjWord.Count)
				{
					SayNextLine = false;
					Index = 0;
					LineIndex ++;
				}
				if(!SayNextLine)
				{
					if(m_SayIndex < m_SayMsg.Length)
					{
						m_ObjDialogueWord[i].GetComponent<SpriteText>().Text = m_SayMsg[Convert.ToInt32(m_SayIndex)].ToString();
						
						m_SayDisplayMsg += m_SayMsg[Convert.ToInt32(m_SayIndex)].ToString();
						
						// The '\n' takes a slot of its own. Each later slot on that line adds only
						// a space to m_SayDisplayMsg, so display indices keep matching slot
						// indices. With 5 slots per line, "AB\nCDE" puts A, B and '\n' in slots
						// 0-2, pads slots 3-4, places C, D, E in slots 5-7, and gives length 8.
						if(m_SayMsg[Convert.ToInt32(m_SayIndex)] == '\n')
						{
							SayNextLine = true;
						}
						
						m_SayIndex ++;
					}
				}
				else
				{
					m_SayDisplayMsg += " ";
				}
				Index ++;
			}
			
			UpdateSayDisplayWord();
			
			m_SayFinish = false;
			// The first reveal step in UpdateSay waits one word delay.
			SetUpdateDelay(m_SayWordDelay);
		}
		else
		{
			// With nothing left to read, or no slots at all, the message is marked finished and
			// every slot hidden.
			m_SayIndex = Convert.ToUInt32(m_SayMsg.Length);
			m_SayFinish = true;
			for(int i = 0; i < m_ObjDialogueWord.Count; ++ i)
			{
				m_ObjDialogueWord[i].SetActiveRecursively(false);
			}
		}
	}
	
	private void UpdateSayDisplayWord()
	{
		// A '\n' is never shown as a word. The index jumps to the first slot of the next line,
		// which is the total slot count of all earlier lines; lines that filled up and wrapped
		// without a '\n' are counted too, so the jump lands past the '\n'. With no next line, the
		// index moves past the end and nothing more is revealed.
		while(m_SayDisplayIndex < m_SayDisplayMsg.Length)
		{
			if(m_SayDisplayMsg[Convert.ToInt32(m_SayDisplayIndex)] != '\n')
			{
				m_ObjDialogueWord[Convert.ToInt32(m_SayDisplayIndex)].SetActiveRecursively(true);
				m_ObjDialogueWord[Convert.ToInt32(m_SayDisplayIndex)].GetComponent<UIPanel>().StartTransition("Bring In Forward");
				break;
			}
			else
			{
				uint NewlineIndex = m_SayDisplayIndex;
				while(m_SayDisplayIndex <= NewlineIndex && m_SayDisplayLine + 1 < m_ObjDialogueWordLine.Length)
				{
					m_SayDisplayLine ++;
					m_SayDisplayIndex = 0;
					for(int i = 0; i < m_SayDisplayLine; ++ i)
					{
						m_SayDisplayIndex += Convert.ToUInt32(m_ObjDialogueWordLine[i].m_ObjWord.Count);
					}
				}
				if(m_SayDisplayIndex <= NewlineIndex)
				{
					m_SayDisplayIndex = Convert.ToUInt32(m_SayDisplayMsg.Length);
				}
			}
		}
	}
	
	// Bring character in, name on stage at same time
	private void UpdateCharacterShow()
	{
		// A position still leaving from an earlier hide is advanced first, so the new show only
		// starts once that bring-out has ended.
		if(GetCharState(m_CharActioning) == CHARACTER_STATE.BRING_OUT)
		{
			UpdateCharacterHide();
		}
		
		switch(GetCharState(m_CharActioning))
		{
			case CHARACTER_STATE.HIDE:
				DoCharacterShow(m_CharActioning, m_CharActioningID);
				break;
			case CHARACTER_STATE.BRING_IN:
				UIPanel tUIPanel = GetCharacterUIPanel(m_CharActioning);
				// A missing panel counts as a finished transition.
				if(tUIPanel == null || !tUIPanel.IsTransitioning)
				{
					SetCharState(m_CharActioning, CHARACTER_STATE.SHOW);
				}
				break;
		}
	}
	
	// Character bring out, name on stage at same time
	private void UpdateCharacterHide()
	{
		if(GetCharState(m_CharActioning) == CHARACTER_STATE.BRING_OUT)
		{
			UIPanel tUIPanel = GetCharacterUIPanel(m_CharActioning);
			if(tUIPanel == null || !tUIPanel.IsTransitioning)
			{
				SetCharState(m_CharActioning, CHARACTER_STATE.HIDE);
			}
		}
	}

	// }}}.
	// ##Action_Defines## ##End##
	
	// SimpleController: Handling action
	
	private void SaySkip()
	{
		// Reveals every remaining slot. UpdateSayDisplayWord skips '\n' padding, so the index can
		// jump more than one per step.
		while(m_SayDisplayIndex + 1 < m_SayDisplayMsg.Length)
		{
			m_SayDisplayIndex ++;
			UpdateSayDisplayWord();
		}
		SayWaiting = true;
	}
	
	private void DoSay(string Msg)
	{
		// m_SayIndex is where UpdateSayDisplay resumes reading, so it is reset only when a new
		// message starts.
		m_SayIndex = 0;
		m_SayMsg = Msg;
		
		UpdateSayDisplay();
	}
	
	private void DoCharacterShow(SCENE_POSITION Position, uint CharID)
	{
		// Avoid hide/show overlap problem when speaking msgs too fast
		if(GetCharState(Position) == CHARACTER_STATE.SHOW && GetCharID(Position) != CharID)
		{
			// A different character already shown here is taken down first and nothing is shown
			// yet. Later updates bring in the new one once the position returns to HIDE.
			DoNameHide(Position);
			DoCharacterHide(Position);
		}
		else if(GetCharState(Position) == CHARACTER_STATE.HIDE)
		{
			// Textures and position are set up only when the ID changes; showing the same
			// character again just replays the transition.
			if(GetCharID(Position) != CharID)
			{
				// Setup texture
				SetCharID(Position, CharID);
				GameObject CharObj = GetCharacterObject(Position);
				if(CharObj != null)
				{
					// Await script to refresh obj before show seq is ok
					CharObj.SetActiveRecursively(true);
					
					CharacterPartShow(GetCharacterObjectMain(Position), m_TextureListChar[CharID].m_Main);
					CharacterPartShow(GetCharacterObjectLeft(Position), m_TextureListChar[CharID].m_Left);
					CharacterPartShow(GetCharacterObjectUp(Position), m_TextureListChar[CharID].m_Up);
					
					// Global.g_SettingsChar is indexed by character ID to find the texture
					// settings used for placement.
					CharacterPositionAdjust(Position, Global.g_SettingsChar[Convert.ToInt32(CharID)].TextureID);
				}
			}
		
			if(GetCharacterObject(Position).GetComponent<UIPanel>() != null)
			{
				SoundCharShowHide.Play();
				GetCharacterObject(Position).GetComponent<UIPanel>().StartTransition("Bring In Forward");
			}
			SetCharState(Position, CHARACTER_STATE.BRING_IN);
		}
		
		// Recorded even when nothing changed, so the update methods know which position and ID
		// this action drives; the default delay lets Update move on in the same frame.
		m_CharActioning = Position;
		m_CharActioningID = CharID;
		SetUpdateDelay(m_UpdateDelayDefault);
	}
	
	private void CharacterPositionAdjust(SCENE_POSITION Position, uint TextureID)
	{
		GameObject CharObj = GetCharacterObjectWhole(Position);
		if(CharObj != null && TextureID < Global.g_SettingsCharTexture.Count)
		{
			SangokuCharacterTexture AdjustParas = Global.g_SettingsCharTexture[Convert.ToInt32(TextureID)];
			// x moves left by CenterX and y up by CenterY from the saved origin, while z is kept.
			// Origin (100, -50) with CenterX 20 and CenterY 10 gives (80, -40). Texture IDs past
			// the settings list leave the position unchanged.
			Vector3 CharPositionNew = new Vector3(
				(Position == SCENE_POSITION.LEFT ? m_CharWholeOriginLeft.x : m_CharWholeOriginRight.x) + -Convert.ToInt64(AdjustParas.CenterX),
				(Position == SCENE_POSITION.LEFT ? m_CharWholeOriginLeft.y : m_CharWholeOriginRight.y) + AdjustParas.CenterY,
				CharObj.transform.localPosition.z
				);
			CharObj.transform.localPosition = CharPositionNew;
		}
	}
	
	private void CharacterPartShow(GameObject CharObj, Texture2D CharTexture)
	{
		if(CharObj != null)
		{
			if(CharTexture != null)
			{
				CharObj.SetActiveRecursively(true);
				
				// The texture is set only on the first material.
				CharObj.renderer.materials[0].mainTexture = CharTexture;
				
				// Set up sprite dimension
				SimpleSprite tSimpleSprite = CharObj.GetComponent<SimpleSprite>();
				if(tSimpleSprite != null)
				{
					// Setup receives the sprite's own current width, height and pixel values,
					// applying them again after the texture swap.
					tSimpleSprite.Setup(
						tSimpleSprite.width,
						tSimpleSprite.height,
						tSimpleSprite.lowerLeftPixel,
						tSimpleSprite.pixelDimensions
						);
				}
			}
			else
			{
				// A part with no texture is hidden through CharacterPartHide.
				CharacterPartHide(CharObj);
			}
		}
	}
}

/*
 * Fills the pre-battle intro with the opponent for Global.g_GameID: a name plate sized by name
 * length, the name texture from the language set, the main portrait plus optional top and left
 * layers, then restarts the entry sequence and its sound. If g_GameID has no SettingGame entry,
 * nothing changes.
 */
using UnityEngine;

public class LoadBattlePanel : GamePanelManagerBase {
	public SequenceAnimation		m_EnterGameAnimation;
	public GameObject			m_EnterGameNameBGBig;
	public GameObject			m_EnterGameNameBGSmall;
	public GameObject			m_EnterGameName;
	public GameObject			m_EnterGameCharacter;
	public GameObject			m_EnterGameCharacterTop;
	public GameObject			m_EnterGameCharacterLeft;
	public AudioSource			m_SoundEnterGame;

	public void StartEnterGameAnimation () {
		SettingGame GameInfo;
		if(Global.g_SettingGame.TryGetValue(Global.g_GameID, out GameInfo)) {
			SangokuCharacterTexture tTextures = Global.g_SettingsCharTexture[ (int)Global.g_SettingsChar[ (int)GameInfo.m_CharacterID].TextureID];
			
			// Names longer than three characters get the big plate: NameLength 4 uses the big one,
			// 3 the small one.
			if(Global.g_SettingsChar[ (int)GameInfo.m_CharacterID].NameLength > 3) {
				m_EnterGameNameBGBig.active		= true;
				m_EnterGameNameBGSmall.active	= false;
			} else {
				m_EnterGameNameBGBig.active		= false;
				m_EnterGameNameBGSmall.active	= true;
			}
			
			ChangeTextureLanguage	(m_EnterGameName, "Textures/BigName/" + Global.g_SettingsChar[ (int)GameInfo.m_CharacterID].NameTexture);
			ChangeTextureCommon		(m_EnterGameCharacter, "Textures/BigChar/" + tTextures.MainIcon);
			// "NONE" marks a missing layer, which is hidden; ChangeTextureCommon here never
			// activates an object, so a layer hidden once stays hidden unless it is activated
			// elsewhere.
			if(tTextures.TopIcon != "NONE") {
				ChangeTextureCommon(m_EnterGameCharacterTop, "Textures/BigChar/" + tTextures.TopIcon);
			} else {
				m_EnterGameCharacterTop.active			= false;
			}
			if(tTextures.LeftIcon != "NONE") {
				ChangeTextureCommon(m_EnterGameCharacterLeft, "Textures/BigChar/" + tTextures.LeftIcon);
			} else {
				m_EnterGameCharacterLeft.active			= false;
			}
			
			//We don't need to save this move because we use this only time.
			m_EnterGameCharacter.transform.parent.transform.localPosition	+= new Vector3( -1.0f * tTextures.CenterX,  tTextures.CenterY,  0.0f);
			
			// The animation and sound run only if a SequenceAnimation is assigned; it is stopped
			// before it is played.
			if(m_EnterGameAnimation) {
				m_EnterGameAnimation.Stop();
				m_EnterGameAnimation.Play();
				m_SoundEnterGame.Play();
			}
		}
	}
	
	/// <summary>
	/// Loads from the common texture set and calls Setup with the sprite's current values so it is
	/// rebuilt for the new texture; a missing texture is not checked for.
	/// </summary>
	void ChangeTextureCommon(GameObject TargetObject, string TextureName) {
		TargetObject.renderer.materials[0].mainTexture	= Global.LoadCommon(TextureName);
		SimpleSprite	TargetSprite							= TargetObject.GetComponentInChildren<SimpleSprite>();
		if(TargetSprite != null) {
			TargetSprite.Setup(TargetSprite.width, TargetSprite.height, TargetSprite.lowerLeftPixel, TargetSprite.pixelDimensions);
		}
	}
	
	/// <summary>
	/// Same as ChangeTextureCommon, but loads from the language-specific texture set.
	/// </summary>
	void ChangeTextureLanguage(GameObject TargetObject, string TextureName) {
		TargetObject.renderer.materials[0].mainTexture	= Global.LoadLanguage(TextureName);
		SimpleSprite	TargetSprite							= TargetObject.GetComponentInChildren<SimpleSprite>();
		if(TargetSprite != null) {
			TargetSprite.Setup(TargetSprite.width, TargetSprite.height, TargetSprite.lowerLeftPixel, TargetSprite.pixelDimensions);
		}
	}
}

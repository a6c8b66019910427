using UnityEngine;

// Poker hands, weakest first; the value indexes a character's 11-entry Damage and HitEffects.
// Below Straight are the weak hands. Superflush (four of a kind) and the three after it are the
// bonus hands, in the order of BattleStatus.g_Nuts_Factor.
public enum SangokuNuts
{
	AIPass = 0,
	OnePair = 1,
	TwoPair = 2,
	ThreeKind = 3,
	Straight = 4,
	Flush = 5,
	FullHouse = 6,
	Superflush = 7,
	StraightFlush = 8,
	Royal = 9,
	FiveKind = 10,
	MAX = 11
}

// The twelve 5-card lines of the 5x5 board: the rows, the columns, then the diagonal through
// (0,0) and (4,4) and the one through (4,0) and (0,4).
public enum FieldPlace
{
	Row0 = 0,
	Row1,
	Row2,
	Row3,
	Row4,
	Column0,
	Column1,
	Column2,
	Column3,
	Column4,
	RightBottom,
	RightTop,
	Max
}

public enum SuitType
{
	Diamond = 0,
	Club = 1,
	Heart = 2,
	Spade = 3
}

// What a hand does beside its damage; the order up to Pierce is the kill-blow table's.
public enum HitEffect : byte
{
	None = 0,
	Arrow,
	Fire,
	Poison,
	Stone,
	Thunder,
	Water,
	Chaos,
	LifeSteal,
	Pierce,
	Pwup
}

// Steps of a battle, driven by BattleManager and MainGameController.
public enum GameState
{
	StartUp = 0,
	StartBattleAnimation,
	BattleStart,
	DistributeCard,
	PlayerDrawPhase,
	PlayerActionPhase,
	EnemyDrawPhase,
	EnemyActionPhase,
	EnemyAnimationPhase,
	ResetPlanePhase,
	BackAnimation,
	BackMapAnimation
}

// What a scene manager's PanelTransit is asked to do: SM_ steps of the scene, PM_ panel requests.
public enum PanelTransitions
{
	SM_BattleAnimation = 0,
	SM_BattleStart,
	SM_DistributeCard,
	PM_PlayerDrawCard,
	PM_PlayerPlayCard,
	PM_EnemyDrawCard,
	PM_EnemyPlayCard,
	PM_ShowWinResult,
	PM_ShowLoseResult,
	PM_LoseRetry,
	PM_ShowSetting,
	PM_BackToMission,
	PM_BackToMap,
	PM_NormalToMission,
	PM_NormalToMap,
	PM_ShowInfo,
	PM_ShowTutorial,
	PM_ShowTutorialBack,
	PM_HideTutorialBack,
	PM_UpdateMoney,
	PM_ShowCoin,
	PM_HideTitle
}

// Panel slots of the battle scene; every slot below TotalPanels holds a prefab.
// BattleMain is another name of the BattlePanel slot.
public enum GamePanels
{
	BattlePanel = 0,
	BattleMain = 0,
	BattleControl = 1,
	BattlePlayerInfo,
	BattleEnemyInfo,
	BattleResultWin,
	BattleResultLose,
	BattleLoading,
	Setting,
	CharacterInfo,
	SceneLoad,
	BuyCoin,
	TotalPanels
}

// Where the back key leads from; Other while a scene change is under way.
public enum BackGameState
{
	Title = 0,
	Map,
	Mission,
	Battle,
	Other
}

// Which scene a SettingPanel or CharacterInfoPanel serves.
public enum SettingType
{
	SettingGame = 0,
	SettingMission,
	SettingBattle,
	SettingMap
}

// The three realms; a mission row's id % 3 is its realm. Wei is another spelling of Ngai.
public enum RealmType
{
	Ng = 0,
	Shu = 1,
	Ngai = 2,
	Wei = 2
}

// An armor slot's effect: four ranges of eight, each in element order (value - 1) % 8, the element
// being the HitEffect a slot answers (None, Arrow, Fire, Poison, Stone, Thunder, Water, Chaos).
// 1-8 absorb damage, 9-16 take more damage, 17-24 cut damage, 25-32 reflect damage.
public enum ShieldEffect : byte
{
	None = 0,
	EFAbsorb_ATK = 1,
	EFAbsorb_RNG = 8,
	EFNeg_ATK = 9,
	EFNeg_RNG = 16,
	EFCut_ATK = 17,
	EFCut_RNG = 24,
	EFReflect_ATK = 25,
	EFReflect_RNG = 32
}

// Effect slots 0-5 of a side (m_PlayerEffect/m_EnemyEffect) and the StatusIcons index.
public enum PlayerStatus
{
	ExUp = 0,
	Arrow = 1,
	Poison = 2,
	Thunder = 3,
	Chaos = 4,
	PwUp = 5
}

// Effect slots set by the tactics (slot 11 is used by number). Permanent is the id of the passive
// tactic, compared with a skill id, not a slot.
public enum Skill
{
	Chaos = 4,
	PowerUp = 5,
	Chained = 6,
	Iron = 7,
	Snake = 8,
	Permanent = 8,
	Combined = 9,
	Charge = 10,
	DrawAndDismiss = 12,
	STEAL = 13,
	Foodless = 14,
	Profit = 15
}

// Tactic animations that BattleManager plays.
public enum SkillTactic
{
	Shout = 0
}

// One per tutorial page, in the order of the tutorial table's rows. Poison is the first of six
// status pages (Poison + (int)PlayerStatus); AttackSkillEffect1 + skill - 1 is a tactic's page.
// Max means no tutorial is showing.
public enum TutorialIndex
{
	BattleBasic1 = 0,
	BattleBasic2,
	BattleBasic3,
	Pattern1,
	Pattern2,
	Pattern3,
	Joker,
	Musou,
	Pass,
	Combo,
	Combo3,
	Combo4,
	Info,
	Poison,
	StatusArrow,
	StatusPoison,
	StatusThunder,
	StatusChaos,
	StatusPwUp,
	AttackSkillEffect1,
	AttackSkillEffect2,
	AttackSkillEffect3,
	AttackSkillEffect4,
	AttackSkillEffect5,
	AttackSkillEffect6,
	AttackSkillEffect7,
	AttackSkillEffect8,
	AttackSkillEffect9,
	AttackSkillEffect10,
	AttackSkillEffect11,
	AttackSkillEffect12,
	AttackSkillEffect13,
	AttackSkillEffect14,
	AttackSkillEffect15,
	Select,
	Reinforce,
	Attack,
	Shop,
	Money,
	Recruit,
	Equip,
	ElementalAttack,
	Max
}

using System.Reflection;
using UnityEngine;
using Xunit;

// The story player (SpeechManager on Exports/CharacterTalk): a story played through in the map
// level, and the word-slot rules its pages rest on.
public class StoryTests
{
	static SpeechManager NewTalk()
	{
		Engine.Reset();
		Global.LoadSettings();
		GameObject talk = (GameObject)Object.Instantiate(Global.LoadLanguage("Exports/CharacterTalk"));
		return talk.GetComponent<SpeechManager>();
	}

	static void Call(SpeechManager talk, string method, params object[] args)
	{
		typeof(SpeechManager).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(talk, args);
	}

	// The revealed words, line after line.
	static string Shown(SpeechManager talk)
	{
		string s = "";
		foreach (SpeechManager.DialogueWordLine line in talk.m_ObjDialogueWordLine)
			foreach (GameObject w in line.m_ObjWord)
				if (w.active) s += w.GetComponent<SpriteText>().Text;
		return s;
	}

	static void TapScreen(SpeechManager talk)
	{
		Assert.True(UIManager.Tap(talk.transform.Find("Screen").GetComponent<UIButton>()));
	}

	[Fact]
	public void Story0014PlaysPageByPageToTheEnd()
	{
		try
		{
			// Ng mission 2 (story 0014) opens once mission 1 is finished; its flag's start plays it.
			Play.Start();
			Global.g_PlayerData.MissionFinished((uint)RealmType.Ng, 1);
			Global.SavePlayerData();
			Host.Start(Engine.PrefsPath);
			Play.Commands("tap Start", "tap ButtonNg", "tap Flag#2");
			// The flags stay until the map's animation (1 s) ends and the story begins.
			MapPanel map = (MapPanel)Object.FindObjectOfType(typeof(MapPanel));
			Assert.True(UIManager.Tap(map.transform.Find("MissionPanel/ButtonStart").GetComponent<UIButton>()));
			Engine.Run(0.5f);
			Assert.Contains("Flag#2(mission 2)", Play.Screen());
			Play.Commands("wait 0");
			SpeechManager talk = (SpeechManager)Object.FindObjectOfType(typeof(SpeechManager));
			Engine.Run(0.9f);   // loading 1 s, opening 1 s (the tap ran part), then a word each 0.1 s
			string first = "洞口之戰來到尾聲，雙方總大將一戰定勝負！";
			string shown = Shown(talk);
			Assert.True(shown.Length > 1 && shown.Length < first.Length && first.StartsWith(shown), shown);
			TapScreen(talk);    // the rest of the line
			Assert.Equal(first, Shown(talk));
			Assert.True(talk.m_ObjTextNext.active);
			// The waiting icon pulses: its transitions alternate while the page waits.
			FieldInfo forward = typeof(SpeechManager).GetField("m_SayWaitingIconForward", BindingFlags.Instance | BindingFlags.NonPublic);
			int flips = 0;
			for (int i = 0; i < 30; i++)
			{
				bool was = (bool)forward.GetValue(talk);
				Engine.Step();
				if ((bool)forward.GetValue(talk) != was) flips++;
			}
			Assert.True(flips >= 2, "flips " + flips);
			TapScreen(talk);    // next page: 孫權 comes in on the left and speaks
			Engine.Run(1f);
			Assert.Equal("孫權", talk.m_ObjNameLeft.GetComponent<SpriteText>().Text);
			Assert.True(talk.m_ObjCharLeft.active && talk.m_ObjNameLeft.active && !talk.m_ObjNameRight.active);
			Assert.StartsWith(Shown(talk), "張遼你來得正好，我可以報合肥之戰的仇！");
			// At the end the map level enters the mission.
			int taps = 0;
			for (; Application.loadedLevel == 1 && taps < 400; taps++)
			{
				Play.Commands("tap Screen");
			}
			Assert.Equal(2, Application.loadedLevel);
			Assert.InRange(taps, 60, 200);
			Assert.Empty(Engine.Errors);
		}
		finally
		{
			Play.End();
		}
	}

	// Shu mission 1 names story 0101, which does not exist: the start enters the mission at once.
	[Fact]
	public void AMissingStoryEntersTheMissionAtOnce()
	{
		try
		{
			Play.Start();
			Global.g_PlayerData.m_Money = 1000;
			Play.Commands("tap Start", "tap ButtonShu", "tap Unlock", "tap ButtonShu", "tap Flag", "tap ButtonStart");
			Assert.Equal(2, Application.loadedLevel);
			Assert.Equal(RealmType.Shu, Global.g_RealmType);
			Assert.Empty(Engine.Errors);
		}
		finally
		{
			Play.End();
		}
	}

	[Fact]
	public void ALineLongerThanTheSlotsGoesOnTheNextPage()
	{
		SpeechManager talk = NewTalk();
		string msg = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmn";   // 40 characters, 3 x 12 slots
		Call(talk, "DoSay", msg);
		Assert.Equal("A", Shown(talk));
		Call(talk, "SaySkip");
		Assert.Equal(msg.Substring(0, 36), Shown(talk));
		Call(talk, "SayPageShift");
		Call(talk, "SaySkip");
		Assert.Equal("klmn", Shown(talk));
		Call(talk, "SayPageShift");   // the message is over: the box empties
		Assert.Equal("", Shown(talk));
	}

	[Fact]
	public void ANewlineFillsTheRestOfItsLine()
	{
		SpeechManager talk = NewTalk();
		Call(talk, "DoSay", "AB\nCD");
		Call(talk, "SaySkip");
		Assert.Equal("ABCD", Shown(talk));
		Assert.Equal("C", talk.m_ObjDialogueWordLine[1].m_ObjWord[0].GetComponent<SpriteText>().Text);
		Assert.True(talk.m_ObjDialogueWordLine[1].m_ObjWord[1].active);
		Assert.False(talk.m_ObjDialogueWordLine[0].m_ObjWord[2].active);
	}
}

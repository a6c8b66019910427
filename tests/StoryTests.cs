using System.Reflection;
using UnityEngine;
using Xunit;

// The story player (SpeechManager on Exports/CharacterTalk): a story played through on the
// engine's frames, and the word-slot rules its pages rest on.
public class StoryTests
{
	class StoryScene : SceneManager
	{
		public int m_Finished;
		public override void FinishSpeech() { m_Finished++; }
	}

	static SpeechManager NewTalk(out StoryScene scene)
	{
		Engine.Reset();
		Global.LoadSettings();
		GameObject talk = (GameObject)Object.Instantiate(Global.LoadLanguage("Exports/CharacterTalk"));
		scene = new GameObject("StoryScene", typeof(StoryScene)).GetComponent<StoryScene>();
		SpeechManager speech = talk.GetComponent<SpeechManager>();
		speech.mySceneManager = scene;
		return speech;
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
		StoryScene scene;
		SpeechManager talk = NewTalk(out scene);
		talk.SpeechPlay("0014");
		Engine.Run(2.4f);   // loading 1 s, opening 1 s, then a word each 0.1 s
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
		int taps = 0;
		for (; scene.m_Finished == 0 && taps < 400; taps++)
		{
			TapScreen(talk);
			Engine.Run(0.5f);
		}
		Assert.Equal(1, scene.m_Finished);
		Assert.InRange(taps, 60, 200);
		Engine.Run(1f);
		Assert.Equal(1, scene.m_Finished);
		Assert.Empty(Engine.Errors);

		talk.SpeechPlay("0101");   // no such script: over at once
		Assert.Equal(2, scene.m_Finished);
	}

	[Fact]
	public void ALineLongerThanTheSlotsGoesOnTheNextPage()
	{
		StoryScene scene;
		SpeechManager talk = NewTalk(out scene);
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
		StoryScene scene;
		SpeechManager talk = NewTalk(out scene);
		Call(talk, "DoSay", "AB\nCD");
		Call(talk, "SaySkip");
		Assert.Equal("ABCD", Shown(talk));
		Assert.Equal("C", talk.m_ObjDialogueWordLine[1].m_ObjWord[0].GetComponent<SpriteText>().Text);
		Assert.True(talk.m_ObjDialogueWordLine[1].m_ObjWord[1].active);
		Assert.False(talk.m_ObjDialogueWordLine[0].m_ObjWord[2].active);
	}
}

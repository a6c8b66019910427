using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The plug-ins through their stand-ins: Tapjoy points credited by TapJoyBase.
public class PluginTests
{
	// A scene whose panels are ready at once; it records the transitions it is sent.
	class ReadyScene : SceneManager
	{
		public List<PanelTransitions> Sent = new List<PanelTransitions>();
		void Awake() { Init(); m_PanelReady = true; }
		public override void PanelTransit(PanelTransitions Transition) { Sent.Add(Transition); }
	}

	[Fact]
	public void TapjoyPointsAreCreditedOnceAndShown()
	{
		Engine.PrefsPath = null;
		Engine.Reset();
		Engine.LevelBuilder = Level => new GameObject(Level == 0 ? "GameManager" : "Scene", Level == 0 ? typeof(GameBase) : typeof(ReadyScene));
		Engine.LoadLevel(0);
		Engine.Run(0.1f);
		uint Money = Global.g_PlayerData.m_Money;
		TapjoyPlugin.ReportTapPoints(150);
		Engine.Run(0.2f);
		TapjoyPlugin.GetTapPoints();   // the balance was spent: asking again credits nothing
		Engine.Run(0.2f);
		Assert.Equal(Money + 150, Global.g_PlayerData.m_Money);
		Assert.Equal(new List<PanelTransitions> { PanelTransitions.PM_UpdateMoney }, ((ReadyScene)UnityEngine.Object.FindObjectOfType(typeof(ReadyScene))).Sent);
	}
}

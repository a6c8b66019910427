using UnityEngine;
using Xunit;

// The plug-ins through their stand-ins: Tapjoy points credited by TapJoyBase.
public class PluginTests
{
	[Fact]
	public void TapjoyPointsAreCreditedOnceShownAndSaved()
	{
		try
		{
			// Level 0's GameBase keeps TapJoyBase; the map level is the one that shows the money.
			Play.Start();
			MapPanel Map = (MapPanel)Object.FindObjectOfType(typeof(MapPanel));
			uint Money = Global.g_PlayerData.m_Money;
			TapjoyPlugin.ReportTapPoints(150);
			Engine.Run(0.2f);
			TapjoyPlugin.GetTapPoints();   // the balance was spent: asking again credits nothing
			Engine.Run(0.2f);
			Assert.Equal(Money + 150, Global.g_PlayerData.m_Money);
			Assert.Equal((Money + 150).ToString(), Map.m_MoneyText.Text);
			// The credit is saved: a restart keeps it.
			Host.Start(Engine.PrefsPath);
			Assert.Equal(Money + 150, Global.g_PlayerData.m_Money);
			Assert.Empty(Engine.Errors);
		}
		finally
		{
			Play.End();
		}
	}
}

using UnityEngine;
using Xunit;

public class EngineTests : GameTest
{
	[Fact]
	public void TimeKeeperClockRunsThroughFramesAndStopsWhilePaused()
	{
		scrTimeKeeper keeper = null;
		EngineHost.Build(() =>
		{
			keeper = new GameObject("TimeKeeper", typeof(scrTimeKeeper)).GetComponent<scrTimeKeeper>();
			keeper.labelGameTime = new GameObject("Time", typeof(SpriteText)).GetComponent<SpriteText>();
			keeper.lblPopupHeader = new GameObject("Header", typeof(SpriteText)).GetComponent<SpriteText>();
		});
		EngineHost.Run(1.5f, 0.1f);
		keeper.StartGame();
		EngineHost.Run(2f, 0.1f);
		Assert.Equal("2.0s", keeper.labelGameTime.Text);

		keeper.Pause();
		EngineHost.Run(3f, 0.1f);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(200, keeper.GetGameTime());
	}
}

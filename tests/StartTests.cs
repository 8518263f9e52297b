using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void StartGoesFromSplashThroughLoadToTheDailyScreen()
	{
		Run.Start();
		Assert.Empty(PlayerLoop.Exceptions);
		Assert.Equal(Scene.ST_SP, Scene.state);
		Assert.True(Run.Until(() => Application.loadedLevelName == "load"));
		Assert.True(Run.Until(() => Scene.state == Scene.ST_DAILY));
		Assert.Equal("choosePlane", Application.loadedLevelName);
		Assert.Empty(PlayerLoop.Exceptions);
	}
}

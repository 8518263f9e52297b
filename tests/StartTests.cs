using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void StartGoesFromSplashThroughLoadToTheDailyScreen()
	{
		Run.Start();
		Assert.Equal(Scene.ST_SP, Scene.state);
		// The load level must appear before the daily state is awaited, so a skipped loading step
		// fails here.
		Assert.True(Run.Until(() => Application.loadedLevelName == "load"));
		Assert.True(Run.Until(() => Scene.state == Scene.ST_DAILY));
		Assert.Equal("choosePlane", Application.loadedLevelName);
		// Program.Show reports the state name, its number and the level.
		Assert.StartsWith("state ST_DAILY (14), level choosePlane", Program.Show());
		Assert.Empty(PlayerLoop.Exceptions);
	}
}

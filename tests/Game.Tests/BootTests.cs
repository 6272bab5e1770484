using UnityEngine;
using Xunit;

public class BootTests {
	[Fact]
	public void StartPlaysTheStoryThenShowsTheTitleThenTheMainMenu() {
		The the = TestGame.Start(true);
		Story story = the.story;
		Title title = the.title;

		// The story slides in to the centre and holds there.
		Engine.Run(1.5f);
		Assert.NotNull(the.story);
		Assert.Equal(-the.mainCamera.screenHalfWidthMagnified, story.storySprite.transform.position.x, 1);

		// Then it slides out, hands over to the title and is unloaded.
		Engine.RunUntil(() => the.story == null, 10f);
		Assert.True(story == null);
		Assert.NotNull(the.title);
		Assert.Equal(Vector3.zero, new Vector3(title.transform.position.x, title.transform.position.y, 0));

		Engine.RunUntil(() => title.tapLabel.Text == "TAP TO START", 10f);
		// The title holds until it is tapped; nothing of the menu answers before it shows.
		Engine.Run(10f);
		Assert.Equal(MainMenu.State.Hidden, the.mainMenu.state);
		Assert.Null(Finger.Find("Fancybot"));
		Assert.Null(Finger.Find("optionsButton"));

		// A tap on the title opens the main menu, which unloads the title.
		TestGame.Tap("title/overlayButton");
		Engine.Run(0.5f);
		Assert.Equal(MainMenu.State.Visible, the.mainMenu.state);
		Assert.True(the.title == null);
		Assert.StartsWith("PLAYER ONE", the.mainMenu.playerXPLabel.Text);
	}
}

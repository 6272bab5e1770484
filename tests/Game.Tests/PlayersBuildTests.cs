using UnityEngine;
using Xunit;

public class PlayersBuildTests {
	/// The build players run shows no dev page in the options; a development build shows it behind its button.
	[Fact]
	public void OptionsShowTheDevPageOnlyInADevelopmentBuild() {
		TestGame.StartAtMainMenu();
		TestGame.Tap("optionsButton");
		Engine.Run(0.2f);
		Assert.Null(Finger.Find("DevOptionsButton"));
		Assert.Null(Finger.Find("PayAnyNumeralToggleBtn"));

		TestGame.Tap("optionsMenu/overlayButton");
		Debug.SetDebugBuild(true);
		TestGame.Tap("optionsButton");
		Engine.Run(0.2f);
		TestGame.Tap("DevOptionsButton");
		Assert.NotNull(Finger.Find("PayAnyNumeralToggleBtn"));
	}
}

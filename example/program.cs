using UnityEngine;

/// <summary>The start: plays the game from its main menu.</summary>
public static class program {

	public static void Main () {
		Engine.Reset();
		Engine.RegisterLevel(0, "mainMenu", levelBuilder.mainMenu);
		Engine.LoadLevel(0);
		Engine.Frames(10);
	}
}

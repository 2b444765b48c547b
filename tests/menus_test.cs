using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is one static scene, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>J13: the menus and the saved progress.</summary>
public class menus_test {

	static int level1Loads;

	static GameObject mainMenu () {
		Engine.Reset();
		level1Loads = 0;
		Engine.RegisterLevel(0, "mainMenu", levelBuilder.mainMenu);
		Engine.RegisterLevel(1, "Level_1", () => level1Loads++);
		Engine.LoadLevel(0);
		return GameObject.Find("mainMenu");
	}

	[Fact]
	public void newGameWipesTheSaveFadesUpAndLoadsLevelOne () {
		GameObject menu = mainMenu();
		PlayerPrefs.SetInt("currentLevel", 3);
		PlayerPrefs.SetInt("level_index_1", 2);
		Engine.Frames(110);
		Image fade = GameObject.Find("loadingFade").GetComponent<Image>();
		Assert.Equal(0f, fade.color.a);

		menu.GetComponent<menuFunction_script>().newGame();
		Assert.Equal(0, PlayerPrefs.GetInt("currentLevel"));
		Assert.Equal(0, PlayerPrefs.GetInt("level_index_1"));
		Assert.Null(GameObject.Find("EventSystem"));

		System.Collections.Generic.List<float> alphas = new System.Collections.Generic.List<float>();
		while (level1Loads == 0 && alphas.Count < 200) {
			alphas.Add(fade.color.a);
			Engine.Frame();
		}
		Assert.Equal(1, level1Loads);
		Assert.Equal(1, Application.loadedLevel);
		// 0.018 a step from 0 passes 0.96 at the 54th step (the first runs in newGame); the load follows a frame later.
		Assert.True(alphas[alphas.Count - 1] >= 0.96f);
		Assert.True(alphas[alphas.Count - 2] < 0.96f);
		Assert.Equal(54, alphas.Count);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void aFreshStartHidesContinueAndSelect () {
		GameObject menu = mainMenu();
		Engine.Frame();
		Transform start = menu.transform.GetChild(0);
		Assert.True(start.GetChild(0).gameObject.activeSelf);
		Assert.False(start.GetChild(1).gameObject.activeSelf);
		Assert.False(start.GetChild(2).gameObject.activeSelf);
		Assert.Equal(-265f, start.GetChild(0).localPosition.y);
		Assert.Equal(-295f, start.GetChild(3).localPosition.y);
	}
}

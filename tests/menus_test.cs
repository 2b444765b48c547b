/*
 * Checks the main menu and the in-level menu against the progress saved in PlayerPrefs. The
 * actions covered are new game, continue, level select, erase progress, pause and resume, quit,
 * back to main menu, restart, death restart and next level. Main-menu tests register a level 1
 * whose only work is to count its loads in level1Loads. In-level tests start the real level 1
 * through scenes and wait for each reload with scenes.loads. The keys read are currentLevel,
 * level_index_1, player_health, level_1_PosX, level_1_player_PosZ and Level_1_completed.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is one static scene, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The menus and the saved progress.</summary>
public class menus_test : noEngineErrors {


	/// <summary>
	/// It is reset by mainMenu and raised by the counting level 1, so a test can see whether level
	/// 1 was loaded and how often.
	/// </summary>
	static int level1Loads;

	/// <summary>
	/// Reset comes first so that levels registered by earlier tests are dropped before level 0 and
	/// the counting level 1 are registered and level 0 is loaded.
	/// </summary>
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
		// Progress is planted after the menu has loaded but before the 110 frames during which the
		// fade settles at alpha 0.
		PlayerPrefs.SetInt("currentLevel", 3);
		PlayerPrefs.SetInt("level_index_1", 2);
		Engine.Frames(110);
		Image fade = GameObject.Find("loadingFade").GetComponent<Image>();
		Assert.Equal(0f, fade.color.a);

		menu.GetComponent<menuFunction_script>().newGame();
		Assert.Equal(0, PlayerPrefs.GetInt("currentLevel"));
		Assert.Equal(0, PlayerPrefs.GetInt("level_index_1"));
		// Right after newGame the EventSystem is gone; scenes.loads uses that same absence as the
		// sign that a load is still under way.
		Assert.Null(GameObject.Find("EventSystem"));

		System.Collections.Generic.List<float> alphas = new System.Collections.Generic.List<float>();
		// Alpha is recorded before each frame until level 1 loads, and the cap of 200 ends the
		// loop if the load never comes.
		while (level1Loads == 0 && alphas.Count < 200) {
			alphas.Add(fade.color.a);
			Engine.Frame();
		}
		Assert.Equal(1, level1Loads);
		Assert.Equal(1, Application.loadedLevel);
		// 0.018 a step from 0 passes 0.96 at the 54th step (the first runs in newGame); the load follows a frame later.
		Assert.True(alphas[alphas.Count - 1] >= 0.96f);
		Assert.True(alphas[alphas.Count - 2] < 0.96f);
		// Sample i reads 0.018 × i, so the 53rd reads 0.954 and the 54th reads 0.972, the first at
		// or above 0.96.
		Assert.Equal(54, alphas.Count);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void aFreshStartHidesContinueAndSelect () {
		GameObject menu = mainMenu();
		Engine.Frame();
		Transform start = menu.transform.GetChild(0);
		// With nothing saved, only start-menu child 0 shows and children 1 and 2 stay hidden;
		// child 0 sits at y = -265, above child 3 at -295.
		Assert.True(start.GetChild(0).gameObject.activeSelf);
		Assert.False(start.GetChild(1).gameObject.activeSelf);
		Assert.False(start.GetChild(2).gameObject.activeSelf);
		Assert.Equal(-265f, start.GetChild(0).localPosition.y);
		Assert.Equal(-295f, start.GetChild(3).localPosition.y);
	}

	static Transform levelMenu { get { return scenes.menu.transform; } }

	[Fact]
	public void returnOrStartPausesAndEscapeOrStartResumes () {
		scenes.landed();
		AudioSource music = scenes.mainCamera.GetComponent<AudioSource>();
		// Return opens pause panel child 0, stops time and drops the music to 0.1; while paused,
		// ten frames with the stick held leave the player exactly where it was.
		scenes.press(KeyCode.Return);
		Assert.True(levelMenu.GetChild(0).gameObject.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(0.1f, music.volume);
		Assert.Equal(1f, GameObject.Find("hb").GetComponent<SpriteRenderer>().material.color.a);
		Vector3 frozen = scenes.player.position;
		Input.SetAxis("Horizontal", 1);
		gameHost.frames(10);
		Assert.Equal(frozen, scenes.player.position);

		scenes.press(KeyCode.Escape);
		Assert.False(levelMenu.GetChild(0).gameObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		gameHost.frames(10);
		Assert.True(scenes.player.position.x > frozen.x);
		// Ten frames after the resume the music has gone from 0.1 up into 0.12..0.14, so it
		// recovers gradually.
		Assert.InRange(music.volume, 0.12f, 0.14f);

		scenes.press("startButton");
		Assert.Equal(0f, Time.timeScale);
		scenes.press("startButton");
		Assert.Equal(1f, Time.timeScale);
		Assert.False(levelMenu.GetChild(0).gameObject.activeSelf);
	}

	[Fact]
	public void quitAndBackToTheMenuSaveTheIndexHealthAndWhileFollowingThePositions () {
		scenes.landed();
		// The beam is shown and the player walked to Path node 0 first, so that level_index_1 has
		// become 1 before the quit.
		scenes.showBeam();
		scenes.walkToNode(0);
		// Taking 30 from 100 gives the 70 that quit saves as player_health.
		GameObject.Find("hb").SendMessage("setHealth", -30);
		scenes.menu.quit();
		Assert.True(Application.quitRequested);
		Assert.Equal(1, PlayerPrefs.GetInt("level_index_1"));
		Assert.Equal(1, PlayerPrefs.GetInt("currentLevel"));
		Assert.Equal(70, PlayerPrefs.GetInt("player_health"));
		Assert.False(PlayerPrefs.HasKey("level_1_PosX"));

		// Quit wrote no position keys while the beam was not following; with followingTarget set,
		// backToMainMenu saves the beam's x and the player's z.
		scenes.beam.followingTarget = true;
		scenes.menu.backToMainMenu();
		Assert.Equal(1, PlayerPrefs.GetInt("level_index_1"));
		Assert.Equal(scenes.beam.transform.position.x, PlayerPrefs.GetFloat("level_1_PosX"));
		Assert.Equal(scenes.player.position.z, PlayerPrefs.GetFloat("level_1_player_PosZ"));
		scenes.loads(0);
		Assert.NotNull(GameObject.Find("mainMenu"));
	}

	[Fact]
	public void inALevelWithoutALightBeamThePlayerStartsAndQuitAndBackToTheMenuStillSave () {
		// Such a level has a lightBeamCube in its place.
		scenes.landed(() => GameObject.Find("lightBeam").name = "lightBeamCube");
		// Even with no lightBeam object, quit and backToMainMenu must still save health and the
		// current level.
		scenes.menu.quit();
		Assert.True(Application.quitRequested);
		Assert.Equal(100, PlayerPrefs.GetInt("player_health"));
		scenes.menu.backToMainMenu();
		Assert.Equal(1, PlayerPrefs.GetInt("currentLevel"));
		scenes.loads(0);
	}

	[Fact]
	public void restartClearsTheLevelsKeysAndDeathRestartReloadsItAlive () {
		scenes.landed();
		// Planted values that restart has to undo: the index goes to 0, health goes back to 100
		// and the position key is removed.
		PlayerPrefs.SetInt("level_index_1", 2);
		PlayerPrefs.SetInt("player_health", 40);
		PlayerPrefs.SetFloat("level_1_PosX", 3);
		scenes.menu.restart();
		Assert.Equal(0, PlayerPrefs.GetInt("level_index_1"));
		Assert.Equal(100, PlayerPrefs.GetInt("player_health"));
		Assert.False(PlayerPrefs.HasKey("level_1_PosX"));
		scenes.loads(1);
		Assert.Equal(0, scenes.beam.index);
		Assert.False(scenes.beam.followingTarget);

		// playerDead is set by hand so that the test can see deathRestart clear it and reload the
		// level with a full bar.
		sceneData.playerDead = true;
		scenes.menu.deathRestart();
		scenes.loads(1);
		Assert.False(sceneData.playerDead);
		Assert.Equal(100, GameObject.Find("hb").GetComponent<healthBar_script>().health);
	}

	[Fact]
	public void nextLevelLoadsTheFollowingLevelAndContinueTheSavedOne () {
		scenes.landed();
		int level2 = 0;
		// Level 2 builds the main menu, so that mainMenu can be found after the load for the
		// continue step below.
		Engine.RegisterLevel(2, "Level_2", () => { level2++; levelBuilder.mainMenu(); });
		PlayerPrefs.SetInt("player_health", 40);
		scenes.menu.goToNextLevel();
		Assert.Equal(100, PlayerPrefs.GetInt("player_health"));
		scenes.loads(2);
		Assert.Equal(1, level2);

		PlayerPrefs.SetInt("currentLevel", 1);
		PlayerPrefs.SetInt("level_index_1", 1);
		// With currentLevel 1 and level_index_1 1 saved, continue loads level 1 with the beam at
		// index 1.
		GameObject.Find("mainMenu").GetComponent<menuFunction_script>().continueGame();
		scenes.loads(1);
		Assert.Equal(1, scenes.beam.index);
	}

	[Fact]
	public void selectLevelLocksTheLevelsNotYetReachedAndBOrEscapeReturns () {
		GameObject menu = mainMenu();
		// currentLevel 2 together with Level_1_completed shows the select entry and unlocks select
		// buttons 0 and 1, while buttons 2 and 4 stay locked.
		PlayerPrefs.SetInt("currentLevel", 2);
		PlayerPrefs.SetInt("Level_1_completed", 1);
		Engine.Frame();
		Assert.True(menu.transform.GetChild(0).GetChild(2).gameObject.activeSelf);
		menu.GetComponent<menuFunction_script>().initSelectMenu();
		Transform select = menu.transform.GetChild(3);
		Assert.True(select.gameObject.activeSelf);
		Assert.False(menu.transform.GetChild(0).gameObject.activeSelf);
		Assert.True(select.GetChild(0).GetComponent<Button>().interactable);
		Assert.True(select.GetChild(1).GetComponent<Button>().interactable);
		Assert.False(select.GetChild(2).GetComponent<Button>().interactable);
		Assert.False(select.GetChild(4).GetComponent<Button>().interactable);

		// bButton is left held; one frame is enough to close the select panel and bring the start
		// menu back.
		Input.SetButton("bButton", true);
		Engine.Frame();
		Assert.False(select.gameObject.activeSelf);
		Assert.True(menu.transform.GetChild(0).gameObject.activeSelf);

		PlayerPrefs.SetInt("level_index_1", 2);
		// Loading level 1 from its start resets its saved index from 2 to 0.
		menu.GetComponent<menuFunction_script>().loadLevelFromStart(1);
		Assert.Equal(0, PlayerPrefs.GetInt("level_index_1"));
	}

	[Fact]
	public void eraseProgressionAsksFirstWhenThereIsProgressElseStartsANewGame () {
		GameObject menu = mainMenu();
		PlayerPrefs.SetInt("currentLevel", 1);
		PlayerPrefs.SetInt("level_index_1", 2);
		Engine.Frame();
		menuFunction_script functions = menu.GetComponent<menuFunction_script>();
		// With progress saved, erase first opens confirm panel child 2, and returning from it
		// leaves the progress as it was.
		functions.initEraseProgressionMenu();
		Assert.True(menu.transform.GetChild(2).gameObject.activeSelf);
		Assert.False(menu.transform.GetChild(0).gameObject.activeSelf);
		functions.returnBackFromProgressionErase();
		Assert.True(menu.transform.GetChild(0).gameObject.activeSelf);
		Assert.Equal(2, PlayerPrefs.GetInt("level_index_1"));

		PlayerPrefs.DeleteAll();
		// After DeleteAll there is nothing to erase, so the same call starts a new game: the
		// EventSystem goes, and within 60 frames level 1 loads once.
		functions.initEraseProgressionMenu();
		Assert.Null(GameObject.Find("EventSystem"));
		Engine.Frames(60);
		Assert.Equal(1, level1Loads);
	}
}

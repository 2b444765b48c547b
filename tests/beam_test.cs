/*
 * Checks how the light beam leads the player along the child nodes of the object named Path. Each
 * test builds a landed level through scenes.landed, sometimes seeding PlayerPrefs first, then
 * compares the beam, player and camera with the node positions, the saved sceneData and
 * PlayerPrefs.
 */
using UnityEngine;
using Xunit;

/// <summary>The light beam guides the player node by node along Path.</summary>
public class beam_test : noEngineErrors {


	static Vector3 node (int i) { return GameObject.Find("Path").transform.GetChild(i).position; }

	[Fact]
	public void theBeamMovesOnAsThePlayerReachesEachNodeAndTheLastEndsTheLevel () {
		scenes.landed();
		Assert.Equal(0, scenes.beam.index);
		scenes.showBeam();
		for (int i = 0; i < 2; i++) {
			scenes.walkToNode(i);
			Assert.Equal(i + 1, scenes.beam.index);
			// The beam is expected 19.28 units above the next node, the same height used for the
			// saved PosY in the follow-mode test.
			Assert.Equal(node(i + 1) + new Vector3(0, 19.28f, 0), scenes.beam.transform.position);
			// The sceneData values are checked only after one more frame has run.
			gameHost.frame();
			Assert.Equal(i + 1, sceneData.currentIndexPath);
			Assert.Equal(scenes.beam.transform.position, sceneData.lightBeamPos);
		}
		// The level is still not marked complete after nodes 0 and 1; reaching node 2 sets the
		// flag to 1.
		Assert.Equal(0, PlayerPrefs.GetInt("Level_1_completed"));
		scenes.walkToNode(2);
		Assert.True(sceneData.endOfLevelReached);
		Assert.Equal(1, PlayerPrefs.GetInt("Level_1_completed"));
		gameHost.frame();
		Assert.Equal("player_end", scenes.anim.stateName);
	}

	[Fact]
	public void aSavedIndexPutsTheBeamOnItsNodeAndThePlayerOnThePreviousSpot () {
		scenes.landed(() => PlayerPrefs.SetInt("level_index_1", 2));
		Assert.Equal(2, scenes.beam.index);
		Assert.Equal(node(2) + new Vector3(0, 19.28f, 0), scenes.beam.transform.position);
		// The player's x is checked to 3 decimal places but its z only to 1, while the camera is
		// expected on the saved node's x and 68 units behind it in z.
		Assert.Equal(node(1).x, scenes.player.position.x, 3);
		Assert.Equal(node(1).z, scenes.player.position.z, 1);
		Assert.Equal(node(2).x, scenes.mainCamera.position.x, 2);
		Assert.Equal(node(2).z - 68, scenes.mainCamera.position.z, 2);
	}

	[Fact]
	public void aSavedPositionStartsInFollowModeWithTheSwordAlreadyTaken () {
		scenes.landed(() => {
			PlayerPrefs.SetFloat("level_1_PosX", 5);
			PlayerPrefs.SetFloat("level_1_PosY", 19.28f);
			PlayerPrefs.SetFloat("level_1_PosZ", -3);
			PlayerPrefs.SetFloat("level_1_player_PosX", 2);
			PlayerPrefs.SetFloat("level_1_player_PosZ", 1);
		});
		Assert.True(scenes.beam.followingTarget);
		Assert.Equal(new Vector3(5, 19.28f, -3), scenes.beam.transform.position);
		Assert.Equal(2f, scenes.player.position.x, 3);
		Assert.Equal(1f, scenes.player.position.z, 1);
		Assert.True(scenes.move.hasSword);
		Assert.Null(GameObject.Find("sword"));
		Assert.NotNull(GameObject.Find("backSword"));
		// Following, the beam stays on its target when the player comes to a node.
		Vector3 spot = node(0);
		// The predicate never returns true, so the player is steered toward node 0 on every frame
		// up to the limit of 150.
		gameHost.until(() => { gameHost.steer(spot); return false; }, 150);
		Assert.True(Vector2.Distance(new Vector2(spot.x, spot.z), new Vector2(scenes.player.position.x, scenes.player.position.z)) < 2);
		Assert.Equal(0, scenes.beam.index);
		Assert.Equal(new Vector3(5, 19.28f, -3), scenes.beam.transform.position);
	}
}

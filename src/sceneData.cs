using UnityEngine;

/// <summary>
/// Scene state that the scripts share: the player's and the beam's positions, the player's fall and death, the
/// end of the level and the beam's current target and path index.
/// </summary>
public static class sceneData {
	public static Vector3 playerPos;
	public static Vector3 lightBeamPos;
	public static bool playerDead;
	public static bool playerIsFalling;
	public static bool endOfLevelReached;
	public static Transform currentCameraTarget;
	public static bool playerHasCrossedScreen;
	public static int currentIndexPath;

	public static void setPlayerIsFalling (bool b) {
		playerIsFalling = b;
	}
}

/*
 * Scales coordinates in which 100 equals the orthographic camera's visible width into world units;
 * positions also have x shifted left by half that width.
 */
using UnityEngine;

public static class TiledUtils {
	public static float WorldScale(float coord) {
		float width = 2.0f * Camera.main.orthographicSize * Camera.main.aspect;
		return width / 100.0f * coord;
	}

	public static Vector2 WorldScale(Vector2 pos) {
		float worldX = WorldScale(pos.x) - (2.0f * Camera.main.orthographicSize * Camera.main.aspect / 2);
		Vector2 tilePos = new Vector2(worldX, WorldScale(pos.y));
		return tilePos;
	}
}

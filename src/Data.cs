/*
 * Shared grid constants, conversions between board row/column and world position, and a few global
 * settings fields.
 */
using UnityEngine;

public class Data
{
    public static int col_row = 8;
    public static float distanceBlock =0.856f;
    public static float scale_bottom = 0.4f;
    public const float B_TOP = 4.046f;
    public const float B_LEFT = -2.99f;
    public static Vector3 MatrixToPosition(int i, int j)
    {
        return new Vector3(j * (distanceBlock+0.001f) + B_LEFT, B_TOP - distanceBlock*i, 0f);
    }
    public static BPoint PositionToMatrix(Vector3 pos)
    {
        // Inverse of MatrixToPosition with rounding: row 2, column 3 maps to (-0.419, 2.334) and
        // back to (2, 3).
        int i = Mathf.RoundToInt((B_TOP - pos.y) / distanceBlock);
        int j = Mathf.RoundToInt((pos.x - B_LEFT) / (distanceBlock + 0.001f));

        return new BPoint(i, j);
    }
    public static string placementIDUnityAds = "rewardedVideo";

    public static string key_sound = "block3d_key_sound";
    public static int is_sound;
    public static bool is_replay;
}

/*
 * Spawns a move-point marker 0.1 above the given position under one root object. The root is
 * created on first use, kept across scene loads, and the new instance is returned.
 */
using UnityEngine;

public class MovePointEffect : MonoBehaviour
{
    static GameObject ms_GameObject;
    static string ms_prefabName = "common_movepoint";

    public static GameObject Show(Vector3 pos)
    {
        if (ms_GameObject == null)
        {
            ms_GameObject = new GameObject("MovePointEffect");
            DontDestroyOnLoad(ms_GameObject);
        }

        return ResourceDB.CreateInstance(ms_prefabName, pos + Vector3.up * 0.1f, Quaternion.identity, ms_GameObject);
    }
}

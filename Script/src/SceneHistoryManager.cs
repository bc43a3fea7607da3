/*
 * Remembers the last three scene names, dropping the oldest first, and reports the one before the
 * current scene.
 */
using System.Collections.Generic;
using UnityEngine;

public class SceneHistoryManager
{
    const int levelHistoryCount = 3;
    static List<string> sceneHistory = new List<string>();

    public static void InsertScene(string levelName)
    {
        sceneHistory.Add(levelName);
        if (sceneHistory.Count > levelHistoryCount)
        {
            sceneHistory.RemoveAt(0);
        }
    }

    public static string GetPrevScene()
    {
        // With fewer than two entries there is no previous scene, so the result is an empty
        // string.
        int count = sceneHistory.Count;
        if (count < 2)
        {
            return string.Empty;
        }
        return sceneHistory[count - 2];
    }
}

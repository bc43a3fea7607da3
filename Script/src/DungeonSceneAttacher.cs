/*
 * At wake-up, adds a DungeonScene or TutorialDungeonScene component according to the static
 * DungeonSceneScriptType, then destroys itself so only the added component remains.
 */
using UnityEngine;


public class DungeonSceneAttacher : Scene
{
    public enum Type
    {
        DungeonScene,
        TutorialScene,
    }

    public static Type DungeonSceneScriptType = Type.DungeonScene;

    void Awake()
    {

        if(DungeonSceneScriptType == Type.DungeonScene)
        {
            gameObject.AddComponent<DungeonScene>();
        }
        else
        {
            gameObject.AddComponent<TutorialDungeonScene>();
        }
        Destroy(this);

    }
}

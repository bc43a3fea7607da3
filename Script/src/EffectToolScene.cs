/*
 * Scene start hands off to Initialize; InitScene here only invokes the given completion callback,
 * if any.
 */
using UnityEngine;

public class EffectToolScene : Scene
{
    void Awake()
    {
    }

    public override void SceneStart(System.Action onInitEnd)
    {
        Initialize(onInitEnd);
    }

    protected override void InitScene(System.Action onInitEnd)
    {
        if(onInitEnd != null) onInitEnd();
    }
}

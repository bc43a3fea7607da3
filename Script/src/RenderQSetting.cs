/*
 * Keeps non-NGUI renderers under a UI panel drawn in step with that panel by writing a render
 * queue into their shared materials every LateUpdate. Start finds the panel and, after a short
 * delay, collects the child renderers. LateUpdate uses a fixed 3020 while a dimmed popup panel
 * exists and underDimmedPanel is set; otherwise it uses the slot just after the panel's own draw
 * calls.
 */
using UnityEngine;
using System.Collections.Generic;

public class RenderQSetting : MonoBehaviour
{
    List<Renderer> meshRenderers = null;
    public UIPanel depthPanel = null;

    public bool alwaysUpdateList = false;
    public bool underDimmedPanel = false;
    public int curQ = 0;

    public float delaySec = 0.1f;

    [ContextMenu("Test")]
    public virtual void Test()
    {
        MakeList();
    }

    void Start()
    {
        if (depthPanel==null)
            depthPanel = UI_Utill.GetComponentToParent<UIPanel>(base.gameObject);

        if (depthPanel==null)
        {
            A2X.LogError("depthPanel == null");
            return;
        }
        
        depthPanel.plusDrawCall = 1;

        // The renderer list is built 0.05 seconds after delaySec; until then LateUpdate returns
        // early.
        DelayedCall.delayCall(delaySec+0.05f, () => { MakeList(); });
    }

    void OnDestroy() {
    }

    void MakeList()
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, which
        // stops the delayed call from touching it.
        if (this == null) // 딜레이콜의 경우
            return;

        meshRenderers = UI_Utill.GetComponentsRecursively<Renderer>(base.gameObject);
    }

    void LateUpdate()
    {
        if (depthPanel == null)
            return;
        if (alwaysUpdateList)
            MakeList();

        if (meshRenderers == null)
            return;
        
        if (underDimmedPanel && A2X_PopupBase.dimmedPannel != null)
        {
            curQ = 3020;

            // Writing sharedMaterial changes every renderer that uses that material, not only
            // these.
            foreach (Renderer r in meshRenderers)
            {
                if (r && r.sharedMaterial)
                {
                    r.sharedMaterial.renderQueue = curQ;
                }
            }
        }
        else
        {
            // For example, startingRenderQueue 3000 with 4 draw calls gives 3004.
            curQ = depthPanel.startingRenderQueue + depthPanel.drawCalls.Count;

            foreach (Renderer r in meshRenderers)
            {
                if (r && r.sharedMaterial)
                {
                    r.sharedMaterial.renderQueue = curQ;
                }
            }
        }
    }
}

/*
 * On Start, sets render queue 2900 on every non-null shared material of the renderers under this
 * object, including inactive ones, and logs each change. Shared materials are assets, so other
 * objects using them change too.
 */
using UnityEngine;

public class SetRenderQueue : MonoBehaviour {
	
	void Start () {
        A2X.Log("[ SetRenderQueue ]");
        Renderer[] meshRens = this.GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < meshRens.Length; i++)
        {
            for (int j = 0; j < meshRens[i].sharedMaterials.Length; j++)
            {
                if (meshRens[i].sharedMaterials[j] != null)
                {
                    meshRens[i].sharedMaterials[j].renderQueue = 2900;
                    A2X.Log(meshRens[i].gameObject.name + " - " + meshRens[i].sharedMaterials[j].renderQueue);
                }
            }
        }
	}
	
}

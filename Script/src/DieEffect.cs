/*
 * Fades a dying character out by lowering the alpha of "_Color" and "_RimColor" on its rim-shaded
 * materials over 0.9 seconds. When the time is up it calls the completion callback once, moves the
 * object 10 units down and restores full alpha so the materials are opaque again. ToDie gathers
 * the materials, sizes the color arrays to match and starts the Disappear coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DieEffect : MonoBehaviour
{
	private SkinnedMeshRenderer[] smr;
	private Color[] color;
	private Color[] outline;
	private List<Material> mat = new List<Material>();

	public System.Action On_Complete = null;
	public void ToDie(System.Action On_Complete = null){
		mat.Clear();
		this.On_Complete = On_Complete;
		smr = GetComponentsInChildren<SkinnedMeshRenderer>();
		for(int i = 0; i < smr.Length; i++){
			// Only materials whose shader name contains "TELSAVANDiffuseRim" fade; other renderers
			// stay opaque.
			if(smr[i].GetComponent<Renderer>().material.shader.name.Contains("TELSAVANDiffuseRim")) {mat.Add(smr[i].GetComponent<Renderer>().material);}
		}
		// These arrays run parallel to mat, one entry per material at the same index.
		color = new Color[mat.Count];
		outline = new Color[mat.Count];

		StartCoroutine(Disappear(0f));
	}


	private IEnumerator Disappear(float delay){
		float timer = 0f;
		float et = 0.9f;
		for(int i = 0; i < mat.Count; i++){
			// Base colors are read once, so each later frame changes only alpha.
			color[i] = mat[i].GetColor("_Color");
			outline[i] = mat[i].GetColor("_RimColor");
		}
		yield return new WaitForSeconds(delay);
		while(true){
			timer += Time.deltaTime;
			for(int i = 0; i < mat.Count; i++){
				// Example: at timer 0.45 of 0.9, alpha is 0.5.
				color[i].a = Mathf.Lerp(1f,0f,Mathf.Clamp01(timer/et));
				outline[i].a = color[i].a;
				mat[i].SetColor("_Color",new Color(color[i].r,color[i].g,color[i].b,color[i].a));
				mat[i].SetColor("_RimColor",new Color(outline[i].r,outline[i].g,outline[i].b,outline[i].a));
			}
			// The fade is complete once the full duration has passed, even with no matching
			// materials.
			if(timer >= et){
				

				// The callback is cleared after it runs, so a second pass through here cannot call
				// it again.
				if(On_Complete != null){
					On_Complete();
					On_Complete = null;
				}
				Vector3 pos = this.transform.position;
				this.transform.position = new Vector3(pos.x,pos.y - 10f,pos.z);
				// Full alpha is restored only after the object has moved down out of place.
				for(int i = 0; i < mat.Count; i++){
					color[i].a = 1f;
					outline[i].a = 1f;
					mat[i].SetColor("_Color",new Color(color[i].r,color[i].g,color[i].b,color[i].a));
					mat[i].SetColor("_RimColor",new Color(outline[i].r,outline[i].g,outline[i].b,outline[i].a));
				}
				break;
			} else {
				yield return null;
			}
		}
	}
}

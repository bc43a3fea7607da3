/*
 * Pulses "_RimColor" on rim-shaded materials back and forth between the first material's original
 * rim color and a target color, taking ft seconds per leg. StartEffect gathers the materials and
 * sets the colors, and EndEffect restores the original color and empties the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class OutlineEffect : MonoBehaviour
{
	private float dt = 0f; // 흐른시간
	private float t = 0f; // 색 변환율
	private Color color;
	private Color s_color;
	private Color t_color;
	private int dir = 1; //  방향
	private float ft = 0.5f; // 시간

	private List<Material> mat = new List<Material>(); 

	void Update ()
	{
		// At the end of each leg the timer resets and the direction flips, so the color swings
		// back and forth.
		if(t >= 1f){
			dt = t = 0f;
			if(dir == 1){
				dir = -1;
			} else {
				dir = 1;
			}
		}
		dt += Time.deltaTime;
		t = Mathf.Clamp01(dt/ft);

		if(dir == 1){
			color = Color.Lerp(s_color,t_color,t);
		} else {
			color = Color.Lerp(t_color,s_color,t);
		}
		
		if(mat != null){
			for(int i = 0; i < mat.Count; i++){
				mat[i].SetColor("_RimColor",new Color(color.r,color.g,color.b,color.a));
			}
		}
	}

	public void StartEffect(float t, Color color){
		Renderer[] smr = GetComponentsInChildren<Renderer>();
		if(smr == null)	return;
		for(int i = 0; i < smr.Length; i++){
			// Matching materials are appended without clearing the list first, so repeated calls
			// add them again.
			if(smr[i].GetComponent<Renderer>().material.shader.name.Contains("TELSAVANDiffuseRim")) {mat.Add(smr[i].GetComponent<Renderer>().material);}
		}

		// With no matching materials, the colors and duration keep their earlier values.
		if(mat.Count > 0) {
			s_color = mat[0].GetColor("_RimColor");
			t_color = color;
			ft = t;
			dir = 1;
		}
	}

	public void EndEffect(){
		if(mat != null){
			for(int i = 0; i < mat.Count; i++){
				// Every collected material gets the rim color saved by StartEffect.
				mat[i].SetColor("_RimColor",new Color(s_color.r,s_color.g,s_color.b,s_color.a));
			}
			mat.Clear();
		}
	}
}

/*
 * Static helpers switch image effects on the game's camera objects: an effect is added with its
 * shader on first use and afterwards only enabled or disabled, never removed. The twirl effect is
 * animated by a tween that drives its angle. A null camera makes every helper do nothing.
 */
using System;
using UnityEngine;

public partial class PostEffectMgr : MonoBehaviour
{
	public static A2XTweenNum PostEffectTwirl(bool reverse = false, float fSec = 0.7f, Action onEnd = null)
	{
		A2XTweenNum tween = null;
		// Without a current camera no tween is made, null is returned and onEnd never runs.
		if (PlayerControlManager.CurCamera != null)
		{
			TwirlEffect te = null; 
            
            GameObject go = PlayerControlManager.CurCamera;
			te = go.GetComponent<TwirlEffect>();
			if (te == null)
			{
				te = go.AddComponent<TwirlEffect>();
				// The shader and the 0.6 radius are set only when the component is first added;
				// later calls keep its existing settings.
				te.shader = Shader.Find("TELSAVAN/Twirl Effect Shader");
				te.radius.x = 0.6f;
				te.radius.y = 0.6f;
            }
			else
			{
				te.enabled = true;
			}
			
			// Tweens val from 0 to 1 over fSec with ease-in; the effect stays enabled after the
			// tween ends.
			tween = A2XTweenNum.Begin(go, fSec, 0, 1.0f);
			tween.method = A2XTweener.Method.EaseIn;
			tween.AddCallback(delegate(float val)
                              {
                                  if (reverse)
                                  {
                                      // Reverse turns from 180 to 360 degrees and forward from 0
                                      // to 180; at val 0.5 that gives 270 or 90.
                                      te.angle = 180 + 180*val;
                                  }
                                  else
                                  {
                                      te.angle = 180*val;
                                  }
                                  
                                  // onEnd fires only on a callback whose val is exactly 1.0.
                                  if (val == 1.0f && onEnd != null)
                                  {
                                      onEnd();
                                  }
			});
		}
		
		return tween;
	}
	
	public static void PostEffectTwirlOff()
	{
		PostEffectOff<TwirlEffect>(PlayerControlManager.CurCamera);
    }
	
	public static void PostEffectMotionBlurOn()
	{
        var obj = PostEffectOn<MotionBlur>(PlayerControlManager.CurCamera, "Hidden/MotionBlur");
        if(obj != null)
            obj.blurAmount = 1.0f;
	}
	
	public static void PostEffectMotionBlurOff()
	{
        PostEffectOff<MotionBlur>(PlayerControlManager.CurCamera);
	}
	
	public static void PostEffectGrayscaleOn()
	{
		PostEffectOn<GrayscaleEffect>(PlayerControlManager.BattleCamera, "TELSAVAN/Grayscale Effect");
        PostEffectOn<GrayscaleEffect>(PlayerControlManager.MainCamera, "TELSAVAN/Grayscale Effect");
    }
	
	public static void PostEffectGrayscaleOff()
	{
		PostEffectOff<GrayscaleEffect>(PlayerControlManager.BattleCamera);
        PostEffectOff<GrayscaleEffect>(PlayerControlManager.MainCamera);
    }

	/// <summary>
	/// Turns effect T on for the camera object, adding it with the named shader the first time.
	/// </summary>
	static T PostEffectOn<T>(GameObject cam, string shaderName) where T : ImageEffectBase
	{
		if (cam == null)
			return null;
		T effect = cam.GetComponent<T>();
		if (effect == null)
		{
			effect = cam.AddComponent<T>();
			effect.shader = Shader.Find(shaderName);
		}
		else
		{
			effect.enabled = true;
		}
		return effect;
	}

	static void PostEffectOff<T>(GameObject cam) where T : ImageEffectBase
	{
		if (cam == null)
			return;
		T effect = cam.GetComponent<T>();
		if (effect != null)
			effect.enabled = false;
	}
}

/*
 * Calls the Finish delegate, if one is assigned, from OnAnimationFinish.
 */
using UnityEngine;

public class CustomAnimationEvent : MonoBehaviour
{
   public System.Action Finish;
   public void OnAnimationFinish()
   {
       if (Finish != null)
       {
           Finish();
       }
   }
}

/*
 * Moves its object and children back to the Character layer on the first FinishSkillDimmed event,
 * then removes its listener and itself.
 */
using UnityEngine;

public class SkillVisualLayerController : MonoBehaviour
{
	// Use this for initialization
	void Start () {
        EventManager.addEventListener("FinishSkillDimmed", OnEvent);
	}
 
    void OnEvent(ZEvent z)
    {
        if (this == null)
            return;

        EventManager.removeEventListener(z);

        UI_Utill.ChangeAllLayerMask(gameObject, LayerMask.NameToLayer("Character"));

        GameObject.Destroy(this);
    }
}

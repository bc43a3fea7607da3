/*
 * Swipe menu for a character. When it is enabled it records where the finger starts. Each frame it
 * compares the mouse position with that start: the larger axis of the drag, once past 25 pixels,
 * picks the up, right or left button, which is then enlarged. On mouse release it sends the chosen
 * button's name to the parent CharMenu, or hides the menu if nothing is chosen.
 */
using UnityEngine;

public class CharMenuButton : MonoBehaviour {
	public Transform[] m_Btns;

	private CharMenu charMenu;
	private Transform selectTarget;
	private Vector2 StartPosition = Vector2.zero;

	// Use this for initialization
	void Start () {
		charMenu = transform.parent.GetComponent<CharMenu>();
	}

	void OnEnable(){
		StartPosition = EasyTouch.GetFingerPosition(0);
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetMouseButtonUp(0)) {
			if(selectTarget != null){
				charMenu.OnPress( selectTarget.name );
				selectTarget.localScale = Vector3.one;
				selectTarget = null;	
			}else{
				charMenu.gameObject.SetActive(false);
			}



			return;
		}
		Vector2 fingerPosition = new Vector2( Input.mousePosition.x, Input.mousePosition.y );
		Vector2 deltaAngle = fingerPosition - StartPosition;
		
		Transform target = null;
		// The dominant axis decides, e.g. a delta of (10, 40) picks m_Btns[0], (-30, 5) picks
		// m_Btns[2], and (0, -40) picks nothing because downward drags have no button.
		if( Mathf.Abs( deltaAngle.y ) > Mathf.Abs( deltaAngle.x ) ){
			if( deltaAngle.y > 25 )
				target = m_Btns[0];
		}else{
			if( deltaAngle.x > 25 )
				target = m_Btns[1];
			else if( deltaAngle.x < -25 )
				target = m_Btns[2];
		}


		// Rescales only when the selection changes: the old target goes back to normal size and
		// the new one is enlarged by 1.45.
		if(target != selectTarget){
			if(selectTarget != null){
				selectTarget.transform.localScale = Vector3.one;
			}
			selectTarget = target;
			if(selectTarget != null){
				selectTarget.transform.localScale = Vector3.one * 1.45f;
			}
		}
	}
}

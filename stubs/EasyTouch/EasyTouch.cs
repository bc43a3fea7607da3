// Stand-in for EasyTouch (touch gesture events): no touch arrives here, so the events never fire.
using UnityEngine;

public class EasyTouch : MonoBehaviour
{
	public delegate void TouchStartHandler(Gesture gesture);
	public delegate void TouchDownHandler(Gesture gesture);
	public delegate void TouchUpHandler(Gesture gesture);
	public delegate void SimpleTapHandler(Gesture gesture);
	public delegate void DoubleTapHandler(Gesture gesture);
	public delegate void LongTapStartHandler(Gesture gesture);
	public delegate void LongTapHandler(Gesture gesture);
	public delegate void LongTapEndHandler(Gesture gesture);
	public delegate void SwipeStartHandler(Gesture gesture);
	public delegate void SwipeHandler(Gesture gesture);
	public delegate void SwipeEndHandler(Gesture gesture);
	public delegate void TouchStart2FingersHandler(Gesture gesture);
	public delegate void Cancel2FingersHandler(Gesture gesture);
	public delegate void PinchInHandler(Gesture gesture);
	public delegate void PinchOutHandler(Gesture gesture);
	public delegate void PinchEndHandler(Gesture gesture);

	public static event TouchStartHandler On_TouchStart;
	public static event TouchDownHandler On_TouchDown;
	public static event TouchUpHandler On_TouchUp;
	public static event SimpleTapHandler On_SimpleTap;
	public static event DoubleTapHandler On_DoubleTap;
	public static event LongTapStartHandler On_LongTapStart;
	public static event LongTapHandler On_LongTap;
	public static event LongTapEndHandler On_LongTapEnd;
	public static event SwipeStartHandler On_SwipeStart;
	public static event SwipeHandler On_Swipe;
	public static event SwipeEndHandler On_SwipeEnd;
	public static event TouchStart2FingersHandler On_TouchStart2Fingers;
	public static event Cancel2FingersHandler On_Cancel2Fingers;
	public static event PinchInHandler On_PinchIn;
	public static event PinchOutHandler On_PinchOut;
	public static event PinchEndHandler On_PinchEnd;

	public static bool enablePinch = true;
	public static bool enableTwist = true;

	/// <summary>
	/// These setters only store flags that nothing in this stub reads, whereas in EasyTouch they
	/// switch pinch and twist recognition on or off.
	/// </summary>
	public static void SetEnablePinch(bool enable) { enablePinch = enable; }
	public static void SetEnableTwist(bool enable) { enableTwist = enable; }

	// Where the finger is: the pointer position (no separate fingers here).
	public static Vector2 GetFingerPosition(int fingerIndex)
	{
		// The fingerIndex argument is ignored, so every finger gives the same position.
		return new Vector2(Input.mousePosition.x, Input.mousePosition.y);
	}
}

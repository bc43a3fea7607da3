// Stand-in for NGUI's UIWidgetContainer (the base of interactive UI components), written from the scripts' calls.
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
}

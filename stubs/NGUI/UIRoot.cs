// Stand-in for NGUI's UIRoot (the top of an NGUI hierarchy), written from the scripts' calls.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
}

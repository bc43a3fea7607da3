// Stand-in for FX Maker's NcCurveAnimation (an effect object animated by curves): enabling it has no visible effect here.
using UnityEngine;

public class NcCurveAnimation : MonoBehaviour
{
}

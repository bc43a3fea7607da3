/*
 * MonoBehaviour component holding one private flag that starts false.
 */
using UnityEngine;

public class TrapFlameWall : MonoBehaviour {

    bool InFlame = false;

}

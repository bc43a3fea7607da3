/*
 * Declares a UITexture subtype that adds no members of its own.
 */
using UnityEngine;

public class UIMaskTexture : UITexture
{

}

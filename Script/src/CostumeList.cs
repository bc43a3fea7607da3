using UnityEngine;

/// <summary>
/// The shop's costume tab; the shop only shows or hides it.
/// </summary>
public class CostumeList : MonoBehaviour
{
}

using UnityEngine;

/// <summary>
/// Has no members. Its only effect is being attached.
/// </summary>
public class popDimmed : MonoBehaviour
{

}

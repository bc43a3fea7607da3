/// <summary>
/// Mesh parts of a character model.
/// </summary>
public enum MeshSlot
{
    None,
    Helmet,
    Hair,
    Face,
    Body,
    Hand,
    Pants,
    Foot,
    LWeapon,
    RWeapon
}

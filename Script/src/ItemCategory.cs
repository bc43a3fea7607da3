/// <summary>
/// Three item kinds: equipment, material and accessory.
/// </summary>
public enum ItemCategory
{
	Equipment,
	Material,
	Accessory,
}

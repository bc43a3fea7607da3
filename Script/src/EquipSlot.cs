/// <summary>
/// Equipment slots; the armor slots run from Armor_Body up to Armor_End.
/// </summary>
public enum EquipSlot
{
    Weapon,
    Armor_Body,
    Armor_Helmet,
    Armor_Hand,
    Armor_Pants,
    Armor_Foot,
    Armor_End,
    Accessory,
    MAX
}

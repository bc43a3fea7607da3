/// <summary>
/// Plain data holder for costume, character and entry ids plus equip and hero flags.
/// </summary>
public class CostumeRecvInfo
{
    public string costume_id;
    public string char_id;
    public string id;
    public bool is_equip;
    public bool is_hero;
}

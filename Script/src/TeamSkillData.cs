using System ;
using System.Collections.Generic ;

public class TeamSkillInfo : BaseSkillInfo
{
	public List<MaterialValue> OpenMaterials = new List<MaterialValue> () ;

	/// <summary>
	/// True when the inventory holds every material needed to open the skill.
	/// </summary>
	public bool isCanOpen ()
	{
		for ( int i = 0 ; i < OpenMaterials.Count ; i++ )
		{
			InvenItem item = PlayerInventory.GetItemByID ( OpenMaterials[i].Id ) ;
			if ( item == null || item.Count < OpenMaterials[i].Count )
				return false ;
		}
		return true ;
	}
}

public class TeamSkillData : GameData_EX<TeamSkillData, TeamSkillInfo>
{
}

/*
 * Shows a monster in a character icon, given either an ID or its info. It clears the actor and
 * ally data and switches to the monster atlas. It then sets the icon and element, hides the leader
 * label and grade star, sets level 0, and passes an empty background and a null job.
 */
using UnityEngine;
using Dalsanex.Net.Constants;

public class MonIcon : CharIcon
{
	protected MonsterEnemyInfo m_monInfo;

	//몬스터 아이콘 초기화 시에 필요한 몬스터 정보 반환
    public MonsterEnemyInfo GetEnemyInfo()
    {
		return m_monInfo;
    }

	// 몬스터 아이콘 초기화
    public virtual void SetMonster(string monID)
    {
        MonsterEnemyInfo enemy = MonsterEnemyData.GetData(monID);
        SetMonster(enemy);
    }

    public void SetMonster(MonsterEnemyInfo info)
    {
        m_monInfo = info;
        m_Actor = null;
        m_allyInfo = null;

        if (m_LeaderLabel != null)
        {
            m_LeaderLabel.gameObject.SetActive(false);
        }

        // The atlas is swapped only when it is not already iconMonster, so repeated calls skip the
        // lookup.
        if (m_BaseSprite != null && m_BaseSprite.atlas.name != "iconMonster")
        {
			m_BaseSprite.atlas = NGUIScene.GetAtlas("iconMonster");
    	}

		SetBaseSprite(m_monInfo.Icon);

        SetLevel(0);
		if (m_GradeStar != null)
		{
			m_GradeStar.gameObject.SetActive(false);
		}
		
		SetAttrSprite(m_monInfo.ElementId);
		SetBgSprite(string.Empty);
		SetJobSprite(null);
    }    
}

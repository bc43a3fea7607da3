/*
 * Inventory character icon that adds a new-item mark, party membership letters and a selection
 * highlight. Party members cannot be dragged, because both drag components are disabled for them.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharInvenIcon : CharIcon
{
    public GameObject m_TeamNumber;
	public UISprite m_sprSelected;

    public override void SetActor(CActor actor)
    {
        base.SetActor(actor);
		
		NewItem( PlayerAllyCharacterList.NewList.Contains(m_Actor.Status.CHARID) );

        // Party members get letters and lose both drag paths; other characters have both switched
        // back on.
        if (PlayerPartyManager.IsExist(m_Actor))
        {
            if (m_TeamNumber)
            {
                m_TeamNumber.SetActive(true);
                SetTeam(m_Actor);
            }

            if (GetComponent<UIDragObject>())
            {
                GetComponent<UIDragObject>().enabled = false;
            }

            if (GetComponent<CharIconDrag>())
            {
                GetComponent<CharIconDrag>().interactable = false;
            }
        }
        else
        {
            if (m_TeamNumber)
            {
                m_TeamNumber.SetActive(false);
            }

            if (GetComponent<UIDragObject>())
            {
                GetComponent<UIDragObject>().enabled = true;
            }

            if (GetComponent<CharIconDrag>())
            {
                GetComponent<CharIconDrag>().interactable = true;
            }
        }
    }

	public void SetTeam(CActor actor)
	{
		// Party numbers are 1-based and map to children named A to D; for example, a list of 1 and
		// 3 shows A and C. All four children must exist, or Find returns null and the access
		// throws.
		List<int> list = PlayerPartyManager.GetPartyIndex(actor);

        for (int i = 0; i < 4; ++i)
        {
            char c = (char)('A' + i);
            Transform tran = m_TeamNumber.transform.Find(c.ToString());

            if (list.Contains(i + 1))
            {
                tran.gameObject.SetActive(true);
            }
            else
            {
                tran.gameObject.SetActive(false);
            }
        }
    }

	public void SetSelected(bool selected)
	{
		if(m_sprSelected == null)
		{
			return;
		}

		if(selected)
		{
			m_sprSelected.gameObject.SetActive(true);
		}
		else
		{
			m_sprSelected.gameObject.SetActive(false);
		}
	}
}

using UnityEngine;

/// <summary>
/// One channel row of the channel list: its name and head count, and the selected mark.
/// </summary>
public class ChannelSlot : MonoBehaviour
{
	public PopChannelList.ChannelInfo _info;
	public UILabel _title;
	public UILabel _count;
	public GameObject _selected;

	public void setData(PopChannelList.ChannelInfo info)
	{
		_info = info;
		if (_title != null)
			_title.text = info.name;
		if (_count != null)
			_count.text = info.count + "/" + info.max_count;
		setSelect(false);
	}

	public void setSelect(bool isSelected)
	{
		if (_selected != null)
			_selected.SetActive(isSelected);
	}

	public void OnClick()
	{
		PopChannelList pop = UI_Utill.GetComponentToParent<PopChannelList>(gameObject);
		if (pop != null)
			pop.SetSelected(this);
	}
}

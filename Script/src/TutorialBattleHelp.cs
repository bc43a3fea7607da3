using UnityEngine;

/// <summary>
/// The battle help shown during the tutorial; IsActive tells whether it is still open.
/// </summary>
public class TutorialBattleHelp : A2X_PopupBase
{
	private static TutorialBattleHelp ms_Instance = null;

	public static bool IsActive()
	{
		return ms_Instance != null && ms_Instance.gameObject.activeInHierarchy;
	}

	void Awake()
	{
		ms_Instance = this;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (ms_Instance == this)
			ms_Instance = null;
	}
}

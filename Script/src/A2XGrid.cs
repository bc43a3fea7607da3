using System;

/// <summary>
/// UIGrid that tells when a reposition has been done.
/// </summary>
public class A2XGrid : UIGrid
{
	public Action onRepositionComplete;

	public override void Reposition()
	{
		base.Reposition();
		if (onRepositionComplete != null)
			onRepositionComplete();
	}
}

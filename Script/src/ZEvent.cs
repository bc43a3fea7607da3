/// <summary>
/// Event passed to EventManager listeners; _data is the payload the dispatcher gave.
/// </summary>
public class ZEvent
{
	public object _data;

	// The listener being called; EventManager.removeEventListener(e) removes it.
	internal EventManager.Listener m_Listener;

	public ZEvent()
	{
	}

	public ZEvent(object data)
	{
		_data = data;
	}
}

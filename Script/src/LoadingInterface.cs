using System.Collections;

/// <summary>
/// Work the loading scene runs as a coroutine before the next level shows.
/// </summary>
public interface LoadingInterface
{
	IEnumerator Loading();
}

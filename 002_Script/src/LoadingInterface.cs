using System.Collections;

/// <summary>
/// Work the loading scene runs before the next level shows: Loading is run as a coroutine and
/// GetRate reports its progress from 0 to 1.
/// </summary>
public interface LoadingInterface
{
	IEnumerator Loading();
	float GetRate();
}

using System.Collections;

/// <summary>
/// Random picks on lists, for the scripts' list.Random() and list.Shuffle(start) calls.
/// </summary>
public static class ListExtension
{
	/// <summary>
	/// A random element, or null when the list is empty.
	/// </summary>
	public static object Random(this IList list)
	{
		if (list == null || list.Count == 0)
			return null;
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	/// <summary>
	/// Shuffles the elements from index start to the end in place; those before start stay.
	/// </summary>
	public static void Shuffle(this IList list, int start)
	{
		for (int i = list.Count - 1; i > start; i--)
		{
			int j = UnityEngine.Random.Range(start, i + 1);
			object tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
	}
}

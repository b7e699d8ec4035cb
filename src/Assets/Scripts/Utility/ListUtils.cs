using System.Collections;

public static class ListUtils
{
	// number of elements, 0 for a missing collection
	public static int Count(ICollection collection)
	{
		return collection == null ? 0 : collection.Count;
	}
}

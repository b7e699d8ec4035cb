/*
 * Appends an array of strings to a StringBuilder with the separator between items, returning the
 * same builder for chaining.
 */
using System.Linq;
using System.Text;

public static class StringBuilderHelper
{
	public static StringBuilder Append (this StringBuilder builder, string[] strings, string separator)
	{
		int count = strings.Count();
		// An empty array appends nothing; {"a","b","c"} with "," appends "a,b,c".
		if (count > 0)
		{
			builder.Append(strings[0]);

			for (int index = 1; index < count; ++index)
			{
				builder.Append(separator);
				builder.Append(strings[index]);
			}
		}

		return builder;
	}
}

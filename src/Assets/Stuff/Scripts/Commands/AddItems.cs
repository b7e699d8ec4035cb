/*
 * Command whose ToJSON returns one JSON object, created empty.
 */
using SimpleJSON;

public class AddItemsCommand:Command {
	JSONClass _json = new JSONClass();

	public override JSONClass ToJSON ()
	{
		return _json;
	}
}

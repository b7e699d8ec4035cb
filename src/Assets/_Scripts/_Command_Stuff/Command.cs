/*
 * Base of commands. Each has an id and ts, and builds its own JSON object.
 */
using SimpleJSON;

public abstract class Command
{
    public string id;
    public int ts;

    public abstract JSONClass ToJSON();
}

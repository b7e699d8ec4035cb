/*
 * Builds the event start request once in the constructor: the event id, one titan's stats and
 * numeric uid, and the timestamp. ToJSON returns that object.
 */
using SimpleJSON;

public class PveEventStartCommand : Command
{
    private JSONClass _json;

    public PveEventStartCommand(int eventId, Titan titan)
    {
        this.id = "pve_event_start";
        this.ts = Utils.GetTimestamp();
        this._json = new JSONClass();
        this._json["cmd"] = this.id;
        this._json["id"] = new JSONData(eventId);
        this._json["stats"] = Utils.Titans.GetTitanStats(titan);
        this._json["titan"] = new JSONData(int.Parse(titan.uid));
        this._json["ts"] = new JSONData(this.ts);
    }

    public override JSONClass ToJSON()
    {
        return this._json;
    }
}

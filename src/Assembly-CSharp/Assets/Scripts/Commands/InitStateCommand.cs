/*
 * Builds the init_state command, which carries only cmd and the creation timestamp; ToJSON returns
 * this same object.
 */
using SimpleJSON;

public class InitStateCommand : Command
{
    private JSONClass objData;

    public InitStateCommand()
    {
        this.id = "init_state";
        this.ts = Utils.GetTimestamp();
        this.objData = new JSONClass();
        this.objData["cmd"] = this.id;
        this.objData["ts"] = new JSONData(this.ts);
    }

    public override JSONClass ToJSON()
    {
        return this.objData;
    }
}

/*
 * Builds the assemble_speedup command, which carries nothing but cmd and the creation timestamp;
 * ToJSON returns this very object.
 */
using SimpleJSON;

public class AssemblerSpeedupCommand : Command
{
    private JSONClass objData;

    public AssemblerSpeedupCommand()
    {
        this.id = "assemble_speedup";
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

/// <summary>
/// Holds the values of an alliance create or edit form; the language is stored as an
/// AllianceLanguages enum that defaults to ENGLISH and is exposed as an int. Clone copies every
/// field and clones the flag, so the flag must be non-null.
/// </summary>
public class AllianceCreateData
{
	public string id;
	public string method = "POST";

	public bool changeName;
	public string allianceName;
	private AllianceLanguages _language = AllianceLanguages.ENGLISH;
	public int language {
		get {
			return (int)_language;
		}

		set {
			_language = (AllianceLanguages)value;
		}
	}
	public string motto;
	public FlagAlliance flag;
	public bool applyToJoin;

	public AllianceCreateData Clone() {
		return new AllianceCreateData() { id = id, method = method, allianceName = allianceName, motto = motto, 
			applyToJoin = applyToJoin, language = language, flag = flag.Clone(), changeName = changeName };
	}
}

using System.Collections.Generic;
using SimpleJSON;

public class VideoAdsRewards {

	public class VideoAdData {

		public int 			Seen;		// How many ads has the user seen today
		public int 			LastTS;		// Last add seen timestamp
		public JSONClass 	AdditionalData;  // other data

		public VideoAdData(int seen, int lastTS, JSONClass additionalData) {
			Seen				= seen;
			LastTS				= lastTS;
			AdditionalData 		= additionalData;
		}

		public void VideoAdSeen() {
			Seen++;
			UpdateVideoAdTS();
		}
		public void UpdateVideoAdTS() {
			LastTS = Utils.GetTimestamp();
		}
	}

	public Dictionary<string, VideoAdData>	Dictionary;  // Previous rewards json data, has been dictionaried for better manage.
	
	/// <summary>
	/// Types come from the counter keys. last and the per-type objects are looked up under the same
	/// key.
	/// </summary>
	public VideoAdsRewards(JSONClass json) {
		// Fill previous data
		Dictionary = new Dictionary<string, VideoAdData>();
		JSONClass last = json["last"].AsObject;
		foreach(KeyValuePair<string, JSONNode> pair in json["counter"].AsObject) {
			VideoAdData vad = new VideoAdData(pair.Value.AsInt, last[pair.Key].AsInt, json[pair.Key].AsObject);
			Dictionary.Add(pair.Key, vad);	
		}
	}

	public void AddAdType(string type) {
		// Known types keep their counters. Only new types start at zero with empty data.
		if (Dictionary.ContainsKey(type)) return;
		Dictionary.Add(type, new VideoAdData(0, 0, new JSONClass()));
	}

	// Day restarted
	public void ResetCounters() {
		// Only Seen resets. LastTS and AdditionalData carry over.
		foreach(VideoAdData data in Dictionary.Values) {
			data.Seen = 0;
		}
	}

}

using System.Collections.Generic;

/// <summary>
/// 服务器消息: 键 -> 值 (多为 ErlType)
/// </summary>
public class ErlKVMessage {

	private Dictionary<string, object> values = new Dictionary<string, object>();

	public void addValue (string key, object value) {
		values[key] = value;
	}

	/// <summary>没有该键时为 null</summary>
	public object getValue (string key) {
		object v;
		values.TryGetValue(key, out v);
		return v;
	}
}

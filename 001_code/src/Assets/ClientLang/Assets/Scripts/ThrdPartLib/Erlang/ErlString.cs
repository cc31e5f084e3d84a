/// <summary>
/// Erlang 字符串
/// </summary>
public class ErlString : ErlType {

	private string value;

	public ErlString (string s) {
		value = s;
	}

	public override string getValueString () {
		return value;
	}
}

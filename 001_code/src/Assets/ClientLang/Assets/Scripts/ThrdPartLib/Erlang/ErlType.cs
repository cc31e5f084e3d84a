/// <summary>
/// Erlang 项的基类
/// </summary>
public abstract class ErlType {

	/// <summary>项的文本值</summary>
	public abstract string getValueString ();
}

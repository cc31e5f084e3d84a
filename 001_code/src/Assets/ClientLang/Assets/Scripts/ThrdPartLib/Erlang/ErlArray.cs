/// <summary>
/// Erlang 元组 {A, B, ...}; 文本值与列表相同
/// </summary>
public class ErlArray : ErlList {

	public ErlArray (params ErlType[] v) : base(v) {
	}
}

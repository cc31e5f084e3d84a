using System.Text;

/// <summary>
/// Erlang 列表 [A, B, ...]
/// </summary>
public class ErlList : ErlType {

	public readonly ErlType[] Value;

	public ErlList (params ErlType[] v) {
		Value = v;
	}

	/// <summary>各项的文本值以 "," 连接 (战报字符串 Battle.BattleDataErlArrToStr 即按此写入)</summary>
	public override string getValueString () {
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < Value.Length; i++) {
			if (i != 0)
				sb.Append(",");
			sb.Append(Value[i].getValueString());
		}
		return sb.ToString();
	}
}

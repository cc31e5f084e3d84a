using System;

/// <summary>
/// Erlang 二进制, 内容经 Value 读取
/// </summary>
public class ErlByteArray : ErlType {

	public readonly ByteBuffer Value;

	public ErlByteArray (ByteBuffer v) {
		Value = v;
	}

	public override string getValueString () {
		throw new NotSupportedException("ErlByteArray has no text value: read it through Value");
	}
}

/*
 * Wraps an int whose text value is written as invariant-culture digits.
 */
using System.Globalization;

/// <summary>
/// Erlang 整数
/// </summary>
public class ErlInt : ErlType {

	private int value;

	public ErlInt (int i) {
		value = i;
	}

	public override string getValueString () {
		return value.ToString(CultureInfo.InvariantCulture);
	}
}

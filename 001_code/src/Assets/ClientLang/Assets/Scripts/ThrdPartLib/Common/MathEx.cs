/// <summary>
/// 数学辅助函数
/// </summary>
public static class MathEx {

	public static double Max (double a, double b) {
		return a > b ? a : b;
	}
}

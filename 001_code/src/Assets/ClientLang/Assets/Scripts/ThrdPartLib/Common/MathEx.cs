public static class MathEx {

	public static double Max (double a, double b) {
		return a > b ? a : b;
	}
}

/*
 * Extension method that sorts any indexable list in place, using a comparison the caller supplies.
 */
using System;
using System.Collections.Generic;

public static class ClassStaticEx {

	/// <summary>
	/// 冒泡排序(稳定): 只在 cmp(前, 后) > 0 时交换相邻两项
	/// </summary>
	public static void BubbleSort<T> (this IList<T> list, Comparison<T> cmp) {
		for (int i = list.Count - 1; i > 0; i--) {
			for (int j = 0; j < i; j++) {
				// Only a strictly positive result swaps, so equal items keep their order.
				if (cmp(list[j], list[j + 1]) > 0) {
					T t = list[j];
					list[j] = list[j + 1];
					list[j + 1] = t;
				}
			}
		}
	}
}

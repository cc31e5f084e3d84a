using System;
using System.Collections.Generic;
namespace BattleSystem {
    /// <summary>
    /// 按键查找的同时可按加入顺序快速遍历的字典
    /// </summary>
    public class FastIterationDictionary<K, V> {

        /// <summary>
        /// indexes maps each key to its position in keys and values. The two lists are filled in
        /// parallel, in the order keys were added.
        /// </summary>
        private Dictionary<K, int> indexes = new Dictionary<K, int>();
        private List<K> keys = new List<K>();
        private List<V> values = new List<V>();

        public void Add(K k, V v) {
            // Dictionary.Add throws ArgumentException on a duplicate key before either list
            // changes, so the three collections stay in step.
            indexes.Add(k, values.Count);
            keys.Add(k);
            values.Add(v);
        }

        public bool TryGetValue(K k, out V v) {
            int i;
            if (indexes.TryGetValue(k, out i)) {
                v = values[i];
                return true;
            }
            v = default(V);
            return false;
        }

        // 按加入顺序遍历; visit 返回 false 时停止
        public void Foreach(Func<K, V, bool> visit) {
            // values.Count is read on every pass, so an entry added during visit is also visited
            // in the same call.
            for (int i = 0; i < values.Count; i++) {
                if (!visit(keys[i], values[i])) {
                    break;
                }
            }
        }
    }
}

/*
 * Axis-aligned box grown point by point. Reset must run before AddPoint, because a default struct
 * starts at (0,0)-(0,0) and would always include the origin.
 */
namespace BattleSystem {
    /// <summary>
    /// 二维轴对齐包围盒
    /// </summary>
    public struct AABB2f {

        private Vector2f min;
        private Vector2f max;

        // 置空(不含任何点), 返回自身
        public AABB2f Reset() {
            min = new Vector2f(double.MaxValue, double.MaxValue);
            max = new Vector2f(double.MinValue, double.MinValue);
            // Returns a copy of this struct, so callers that chain must keep the returned value.
            return this;
        }

        public void AddPoint(Vector2f p) {
            if (p.x < min.x) min.x = p.x;
            if (p.y < min.y) min.y = p.y;
            if (p.x > max.x) max.x = p.x;
            if (p.y > max.y) max.y = p.y;
        }

        public Vector2f Center {
            get { return new Vector2f((min.x + max.x) * 0.5, (min.y + max.y) * 0.5); }
        }
    }
}

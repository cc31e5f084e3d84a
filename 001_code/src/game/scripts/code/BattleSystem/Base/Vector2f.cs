/*
 * Mutable two-dimensional double vector with value operators and in-place helpers. Set, AddLocal
 * and NormalizeLocal change the struct they are called on, so calling them on a copy leaves the
 * original unchanged.
 */
using System;
namespace BattleSystem {
    /// <summary>
    /// 二维向量 (逻辑坐标)
    /// </summary>
    public struct Vector2f {

        public static readonly Vector2f ZERO = new Vector2f(0, 0);

        public double x;
        public double y;

        public Vector2f(double x, double y) {
            this.x = x;
            this.y = y;
        }

        public double Length {
            get { return Math.Sqrt(x * x + y * y); }
        }

        public double Distance(Vector2f o) {
            return Math.Sqrt(DistanceSquared(o));
        }

        /// <summary>
        /// The squared distance lets callers compare ranges without calling Math.Sqrt.
        /// </summary>
        public double DistanceSquared(Vector2f o) {
            double dx = x - o.x, dy = y - o.y;
            return dx * dx + dy * dy;
        }

        public double Dot(Vector2f o) {
            return x * o.x + y * o.y;
        }

        // 单位化自身并返回; 零向量保持不变
        public Vector2f NormalizeLocal() {
            double len = Length;
            if (len != 0) {
                x /= len;
                y /= len;
            }
            // Returns a copy of the normalized value; for example, (3,4) becomes (0.6,0.8).
            return this;
        }

        public void Set(double x, double y) {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Unlike +, this changes the vector in place.
        /// </summary>
        public void AddLocal(Vector2f o) {
            x += o.x;
            y += o.y;
        }

        public static Vector2f operator +(Vector2f a, Vector2f b) {
            return new Vector2f(a.x + b.x, a.y + b.y);
        }

        public static Vector2f operator -(Vector2f a, Vector2f b) {
            return new Vector2f(a.x - b.x, a.y - b.y);
        }

        public static Vector2f operator *(Vector2f a, double b) {
            return new Vector2f(a.x * b, a.y * b);
        }

        public static Vector2f operator /(Vector2f a, double b) {
            // Dividing by 0 gives infinities or NaN rather than throwing.
            return new Vector2f(a.x / b, a.y / b);
        }

        public static bool operator ==(Vector2f a, Vector2f b) {
            // Uses exact floating-point comparison, so values that differ only by rounding are
            // unequal.
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(Vector2f a, Vector2f b) {
            return !(a == b);
        }

        public override bool Equals(object o) {
            return o is Vector2f && this == (Vector2f)o;
        }

        public override int GetHashCode() {
            // Shifting y's hash keeps (a,b) and (b,a) from always colliding, as a plain XOR would.
            return x.GetHashCode() ^ (y.GetHashCode() << 2);
        }
    }
}

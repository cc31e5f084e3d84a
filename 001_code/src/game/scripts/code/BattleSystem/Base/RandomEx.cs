/*
 * Seeded pseudo-random generator. Each call advances a 64-bit state and mixes it, and the double
 * and int helpers scale that output into ranges.
 */
namespace BattleSystem {
    /// <summary>
    /// 带种子的确定性随机数 (SplitMix64): 同一种子在任何运行时都给出同一序列, 供服务器重算战斗
    /// </summary>
    public class RandomEx {

        private ulong state;

        public RandomEx(int seed) {
            state = (ulong)seed;
        }

        private ulong next() {
            ulong z = (state += 0x9E3779B97F4A7C15UL);
            z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
            z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
            return z ^ (z >> 31);
        }

        // [0, 1)
        public double NextDouble() {
            // The top 53 bits scaled by 2^-53 fill a double's mantissa exactly, so the result
            // stays below 1.
            return (next() >> 11) * (1.0 / (1UL << 53));
        }

        // [min, max)
        public double NextDouble(double min, double max) {
            return min + (max - min) * NextDouble();
        }

        // [min, max)
        public int NextInt(int min, int max) {
            return min + (int)(NextDouble() * ((long)max - min));
        }
    }
}

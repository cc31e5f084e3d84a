/*
 * Helpers that run sample battles through Program.Check and query the battle log. Each log line is
 * split on spaces, with the frame as the first field and the record kind as the second. Results
 * for plain sample names are cached in a static dictionary that every test shares. The assembly
 * attribute makes tests run one after another, because the battle system is a single in-process
 * instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

// 战斗系统是进程内的单例 (ConfigManager, Config 表): 测试依次运行
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BattleSystem.Tests {
    /// <summary>
    /// 通过校验程序自己的路径 (Program.Check) 运行战斗: Config/Samples 下的样例, 或改过的样例行
    /// </summary>
    static class SampleBattle {
        public static string[] Lines(string sample) {
            // Samples are looked up next to the test binaries as Config/Samples/<name>.txt.
            return File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Config", "Samples", sample + ".txt"));
        }

        /// <summary>
        /// The cache is keyed by sample name only, so only runs without extra command lines are
        /// stored.
        /// </summary>
        static readonly Dictionary<string, (JsonElement, string[])> runs = new Dictionary<string, (JsonElement, string[])>();

        /// <summary>样例战斗, 可追加预设指令行; 返回结果 JSON 与战斗记录各行 (同一输入结果相同, 不加指令时只跑一次)</summary>
        public static (JsonElement result, string[] log) Run(string sample, params string[] cmds) {
            if (cmds.Length > 0)
                return Run(Lines(sample).Concat(cmds).ToArray());
            if (!runs.ContainsKey(sample))
                runs[sample] = Run(Lines(sample));
            return runs[sample];
        }

        public static (JsonElement result, string[] log) Run(string[] lines) {
            string[] output = Program.Check(lines, false, true).Split(Environment.NewLine);
            // The first output line is the result JSON and every later line is one log record.
            return (JsonDocument.Parse(output[0]).RootElement, output.Skip(1).ToArray());
        }

        /// <summary>战斗记录中类型为 kind 且其后各字段依次等于 fields (null 为任意) 的行, 拆成字段</summary>
        public static List<string[]> Lines(string[] log, string kind, params string[] fields) {
            // The fields are matched from the third field onward, so Lines(log, "TARGET",
            // "UID1004_003_0", "CircularSkill") matches "120 TARGET UID1004_003_0 CircularSkill
            // …".
            return log.Select(l => l.Split(' ')).Where(p => p.Length > 2 && p[1] == kind
                && fields.Select((f, i) => f == null || p[i + 2] == f).All(b => b)).ToList();
        }

        /// <summary>第一条含 text 的记录的帧</summary>
        public static int Frame(string[] log, string text) {
            // First throws when no line contains text, so callers rely on the record existing.
            return int.Parse(log.First(l => l.Contains(text)).Split(' ')[0]);
        }
    }
}

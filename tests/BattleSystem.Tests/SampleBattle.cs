using System;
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
            return File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Config", "Samples", sample + ".txt"));
        }

        /// <summary>样例战斗, 可追加预设指令行; 返回结果 JSON 与战斗记录各行</summary>
        public static (JsonElement result, string[] log) Run(string sample, params string[] cmds) {
            return Run(Lines(sample).Concat(cmds).ToArray());
        }

        public static (JsonElement result, string[] log) Run(string[] lines) {
            string[] output = Program.Check(lines, false, true).Split(Environment.NewLine);
            return (JsonDocument.Parse(output[0]).RootElement, output.Skip(1).ToArray());
        }
    }
}

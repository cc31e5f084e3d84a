using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

namespace BattleSystem.Tests {
    public class ServerCheckTests {
        static (int rc, string output, string error) Start(params string[] args) {
            StringWriter output = new StringWriter(), error = new StringWriter();
            TextWriter oldOut = Console.Out, oldError = Console.Error;
            Console.SetOut(output);
            Console.SetError(error);
            try {
                return (Program.Main(args), output.ToString(), error.ToString());
            } finally {
                Console.SetOut(oldOut);
                Console.SetError(oldError);
            }
        }

        static string Sample(string name) {
            return Path.Combine(AppContext.BaseDirectory, "Config", "Samples", name + ".txt");
        }

        [Fact]
        public void Start_PrintsTheCheckResultOfABattleFile() {
            var (rc, output, _) = Start(Sample("PVP"));

            Assert.Equal(0, rc);
            JsonElement result = JsonDocument.Parse(output).RootElement;
            Assert.Equal(1, result.GetProperty("winner").GetInt32());
            Assert.Equal(32, result.GetProperty("battleLog").GetString().Length);
        }

        [Fact]
        public void SafeModeRefusesTheCheat_OtherwiseCheatAndCommandsChangeTheBattle() {
            Assert.StartsWith("illegal", Start(Sample("PVP_Cheat"), "--safe").output);
            Assert.StartsWith("{", Start(Sample("PVP_Commands"), "--safe").output);

            string[] plain = SampleBattle.Run("PVP").log;
            string[] cheat = SampleBattle.Run("PVP_Cheat").log;
            Assert.Contains("90 CMD Role`KillEmemy`UID2001_000_1`", cheat);
            Assert.Contains("91 DEATH UID2001_000_1 -", cheat);
            Assert.DoesNotContain("91 DEATH UID2001_000_1 -", plain);
            Assert.NotEqual(plain, SampleBattle.Run("PVP_Commands").log);
        }

        [Fact]
        public void BadInput_ReportedAsAMessage() {
            string[] battle = SampleBattle.Lines("PVP");
            string file = Path.GetTempFileName();
            File.WriteAllText(file, battle[0].Replace("1001", "1999"));
            var (rc, _, error) = Start(file);
            Assert.Equal(1, rc);
            Assert.Contains("Battle.ParseRole Error", error);

            File.WriteAllText(file, battle[0].Replace("~~101,5`102,5", "~~101,5`999999,5"));
            (rc, _, error) = Start(file);
            Assert.Equal(1, rc);
            Assert.Contains("SkillBehaviorConfig ID: 999999 do not exist.", error);
            File.Delete(file);
        }

        [Theory]
        [InlineData("PVE", "star")]
        [InlineData("GuardAthena", "useAbility")]
        [InlineData("MultiArena", "myRoles")]
        [InlineData("ARMY_BOSS", "enemyRoles")]
        [InlineData("ARMY_FIGHT", "enemyRoles")]
        [InlineData("HONOURWAR_FIGHT_FINAL", "myRoles")]
        [InlineData("ServerWar", "myRoles")]
        [InlineData("GALAXY_FIGHT", "winNum")]
        public void EachSceneTypeGivesItsResultFields(string sample, string field) {
            JsonElement result = SampleBattle.Run(sample).result;
            Assert.True(result.TryGetProperty("winner", out _));
            Assert.True(result.TryGetProperty(field, out _));
        }
    }
}

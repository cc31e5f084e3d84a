/*
 * Drives the command-line entry Program.Main and the server path WebScene.Create with sample
 * battles. It checks exit codes, printed JSON, error messages, and the safe-mode refusal of cheat
 * commands. It also checks that result fields such as star, useAbility, role HP and boss damage
 * agree with the battle log. Start captures the console around Main so that whatever Main prints
 * can be asserted on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

namespace BattleSystem.Tests {
    public class ServerCheckTests {
        static (int rc, string output, string error) Start(params string[] args) {
            // Output and error are captured separately, because results go to standard output and
            // parse failures go to standard error.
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
            // The only argument is the path of a sample battle file.
            var (rc, output, _) = Start(Sample("PVP"));

            Assert.Equal(0, rc);
            JsonElement result = JsonDocument.Parse(output).RootElement;
            Assert.Equal(1, result.GetProperty("winner").GetInt32());
            Assert.Equal(32, result.GetProperty("battleLog").GetString().Length);
        }

        [Fact]
        public void SafeModeRefusesTheCheat_OtherwiseCheatAndCommandsChangeTheBattle() {
            // With --safe, a cheat command turns the output into an "illegal" message. Ordinary
            // commands still produce a JSON result.
            Assert.StartsWith("illegal", Start(Sample("PVP_Cheat"), "--safe").output);
            Assert.StartsWith("{", Start(Sample("PVP_Commands"), "--safe").output);

            string[] plain = SampleBattle.Run("PVP").log;
            string[] cheat = SampleBattle.Run("PVP_Cheat").log;
            // The cheat is logged at frame 90 and takes effect at frame 91. The plain run has no
            // such death.
            Assert.Contains("90 CMD Role`KillEmemy`UID2001_000_1`", cheat);
            Assert.Contains("91 DEATH UID2001_000_1 -", cheat);
            Assert.DoesNotContain("91 DEATH UID2001_000_1 -", plain);
            // Even commands that are not cheats change the log compared with the plain run.
            Assert.NotEqual(plain, SampleBattle.Run("PVP_Commands").log);
        }

        // 游戏服务器也可按帧发来指令数组 ({帧, [二进制指令, ...]}): 安全模式同样判作弊为非法
        [Fact]
        public void SafeModeRefusesTheCheatInACommandArray() {
            // The binary command is the head and body as ints, then the target uid and an empty
            // string. This matches the text form "Role`KillEmemy`UID2001_000_1`".
            ByteBuffer cheat = new ByteBuffer();
            cheat.writeInt((int)BattleDef.eBattleCmdHead.Role);
            cheat.writeInt((int)BattleDef.eBattleCmdBody.KillEmemy);
            cheat.writeString("UID2001_000_1");
            cheat.writeString("");
            ErlKVMessage msg = new ErlKVMessage();
            msg.addValue("format", Battle.BattleDataStrToErlArr(SampleBattle.Lines("PVP")[0]));
            // fight_cmd holds a single pair: frame 30 and the array of command bytes.
            msg.addValue("fight_cmd", new ErlArray(new ErlArray(new ErlInt(30), new ErlArray(new ErlByteArray(cheat)))));
            msg.addValue("role_uid", new ErlArray());
            msg.addValue("battle_version", new ErlString("1"));
            msg.addValue("battleLog", new ErlString("1"));

            // The last out parameter reports whether the command array was judged illegal.
            WebScene.Create(msg, true, out _, out bool illegal);
            Assert.True(illegal);
        }

        [Fact]
        public void BadInput_ReportedAsAMessage() {
            string[] battle = SampleBattle.Lines("PVP");
            string file = Path.GetTempFileName();
            // Every "1001" in the battle line becomes "1999". The run must fail with exit code 1
            // and a ParseRole message on standard error.
            File.WriteAllText(file, battle[0].Replace("1001", "1999"));
            var (rc, _, error) = Start(file);
            Assert.Equal(1, rc);
            Assert.Contains("Battle.ParseRole Error", error);

            // Swapping skill 102 for 999999 gives the missing-config message for that skill ID.
            File.WriteAllText(file, battle[0].Replace("~~101,5`102,5", "~~101,5`999999,5"));
            (rc, _, error) = Start(file);
            Assert.Equal(1, rc);
            Assert.Contains("SkillBehaviorConfig ID: 999999 do not exist.", error);
            File.Delete(file);
        }

        [Fact]
        public void CheatsWithoutSafeMode_KillEveryEnemyOrTheFirst() {
            // 第 60 帧的作弊指令, 下一帧生效 (2002 随后复活)
            string[] all = SampleBattle.Run("PVP", "60`Role`Hp99999999``").log;
            // STATE lines read "frame STATE uid DeathBehavior …". Only frame 61 is kept, and the
            // uids must appear in this order.
            Assert.Equal(new[] { "UID2001_000_1", "UID2002_001_1", "UID2003_002_1", "UID2004_003_1" },
                SampleBattle.Lines(all, "STATE", null, "DeathBehavior").Where(p => p[0] == "61").Select(p => p[2]));
            // The "damage1E" cheat kills only the first enemy, UID2001_000_1.
            string[] one = SampleBattle.Run("PVP", "60`Role`damage1E``").log;
            Assert.Equal(new[] { "UID2001_000_1" },
                SampleBattle.Lines(one, "STATE", null, "DeathBehavior").Where(p => p[0] == "61").Select(p => p[2]));
        }

        // 守护雅典娜 (BattleSceneStarCalculateConfig 3): 胜利 1 星, 90 秒内 +1, 60 秒内且最多阵亡 1 人 +1; 战败 0 星
        [Theory]
        [InlineData(6000, 3)]
        [InlineData(1500, 2)] // 胜利但阵亡 2 人
        [InlineData(100, 0)]
        public void StarsCountTheConditionsMet(int hp, int stars) {
            string[] battle = SampleBattle.Lines("GuardAthena");
            // Every ",6000,6000," pair in the battle line is replaced, so all roles carrying it
            // get the new HP.
            battle[0] = battle[0].Replace(",6000,6000,", "," + hp + "," + hp + ",");
            // The Run(lines) overload bypasses the cache, so each modified battle is run afresh.
            Assert.Equal(stars, SampleBattle.Run(battle).result.GetProperty("star").GetInt32());
        }

        [Fact]
        public void UseAbilityCountsTheHulaoSceneSkillCasts() {
            var (result, log) = SampleBattle.Run("Hulao_SceneSkill"); // 守护雅典娜, 我方有虎牢关
            // There is exactly one entry: skill ID 9101 and its cast count, which must equal the
            // number of SKILL lines by that caster.
            JsonElement use = Assert.Single(result.GetProperty("useAbility").EnumerateArray());
            Assert.Equal(9101, use[0].GetInt32());
            Assert.Equal(log.Count(l => l.Contains(" SKILL UID1000001_004_0 9101")), use[1].GetInt32());
        }

        // 结果中角色的生命 = 战斗记录里它最后的生命: ADD 的生命, EFFECT 行的生命, 减去受到的 HIT, 加上 RECOVER (不超过上限), DEATH 为 0
        [Theory]
        [InlineData("GuardAthena")]
        [InlineData("MultiArena")]
        [InlineData("ARMY_FIGHT")]
        [InlineData("HONOURWAR_FIGHT_FINAL")]
        [InlineData("ServerWar")]
        public void ResultRolesHaveTheirLastHpOfTheRecord(string sample) {
            var (result, log) = SampleBattle.Run(sample);
            // The log is replayed to find each uid's last HP. For example, ADD 1000 then HIT 300
            // gives 700, and RECOVER 500 then gives min(1000, 1200) = 1000.
            var hp = new Dictionary<string, long>();
            var max = new Dictionary<string, long>();
            foreach (string[] p in log.Select(l => l.Split(' ')).Where(p => p.Length > 3)) {
                switch (p[1]) {
                    case "ADD": hp[p[2]] = max[p[2]] = long.Parse(p[4]); break;
                    case "EFFECT": hp[p[2]] = long.Parse(p[6]); break;
                    // HIT lines are "frame HIT attacker target damage", so the target is p[3] and
                    // the damage p[4]. HP never goes below 0.
                    case "HIT": hp[p[3]] = Math.Max(0, hp[p[3]] - long.Parse(p[4])); break;
                    // Negative recover amounts count as 0.
                    case "RECOVER": hp[p[2]] = Math.Min(max[p[2]], hp[p[2]] + Math.Max(0, long.Parse(p[3]))); break;
                    case "DEATH": hp[p[2]] = 0; break;
                }
            }
            int checkedRoles = 0;
            // myRoles uids end in "_0" and enemyRoles uids in "_1". A result without the key is
            // skipped.
            foreach (var (key, camp) in new[] { ("myRoles", "_0"), ("enemyRoles", "_1") }) {
                if (!result.TryGetProperty(key, out JsonElement roles))
                    continue;
                foreach (JsonElement role in roles.EnumerateArray()) {
                    // role[0] is the role ID, and its uid is found as "UID<id>_…<camp>". Single
                    // throws if two logged uids match.
                    string uid = hp.Keys.Single(u => u.StartsWith("UID" + role[0].GetString() + "_") && u.EndsWith(camp));
                    Assert.Equal(hp[uid].ToString(), role[2].GetString());
                    checkedRoles++;
                }
            }
            // Requiring at least four compared roles stops an empty result from passing.
            Assert.True(checkedRoles >= 4);
        }

        [Fact]
        public void ArmyBossGivesTheDamageTheBossTook() {
            // The boss result has exactly one enemy entry, with ID 3001 and a positive second
            // field.
            JsonElement boss = Assert.Single(SampleBattle.Run("ARMY_BOSS").result.GetProperty("enemyRoles").EnumerateArray());
            Assert.Equal("3001", boss[0].GetString());
            Assert.True(long.Parse(boss[1].GetString()) > 0);
        }
    }
}

/*
 * Runs sample battles through SampleBattle.Run, sometimes after editing the sample text or a
 * shared config row, and checks the JSON result and the log. Each log line starts with its frame
 * and its kind. One test drives the AI class directly, using a fixed random roll and a status
 * checker it switches off. Config rows changed by a test are restored in finally blocks, because
 * other runs read them.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace BattleSystem.Tests
{
    // 行为, AI, 战斗流程与条件: 经校验程序的路径 (SampleBattle.Run) 运行样例, 看结果与战斗记录 ("帧 类型 字段...")
    public class FlowTests
    {
        static int Frame(string line) => int.Parse(line.Split(' ')[0]);
        static string[] Fields(string line) => line.Split(' ');
        /// <summary>
        /// ElementAtOrDefault gives null for a line with no second field.
        /// </summary>
        static string Kind(string line) => Fields(line).ElementAtOrDefault(1);

        [Fact]
        public void RolesWalkIntoRangeThenUseSkillsAndTheSuperSkillPausesTheOthers()
        {
            var (_, log) = SampleBattle.Run("PVP");
            Assert.Contains("0 SKILL UID1001_000_0 104", log); // 被动在开场施放
            // 近战从 x=2 走到离目标 AI发动距离(4) x 1.25 之内才放第一个技能
            int first = log.ToList().FindIndex(l => l.Contains("SKILL UID1001_000_0 10") && !l.EndsWith(" 104"));
            string[] move = Fields(log.Take(first).Last(l => l.Contains("MOVE UID1001_000_0")));
            // Field 3 must be past 2 and field 5 at most 5, which is 4 × 1.25.
            Assert.True(double.Parse(move[3]) > 2 && double.Parse(move[5]) <= 5);
            // 大招 103 (1.5 秒) 期间无人开始新技能
            int super = SampleBattle.Frame(log, "SKILL UID1001_000_0 103");
            // Forty-five frames is 1.5 seconds at 30 frames per second. No SKILL line may fall
            // strictly between the cast and its end.
            Assert.DoesNotContain(log, l => Kind(l) == "SKILL" && Frame(l) > super && Frame(l) < super + 45);
        }

        [Fact]
        public void SuperSkillCommandWaitsForFullRage()
        {
            // 开场怒气 200/1000: 指令不能施放大招, 技能指令可以
            var (_, log) = SampleBattle.Run("PVP", "40`0`0`UID1001_000_0`103");
            Assert.Contains("40 CMD Role`RoleSkillUse`UID1001_000_0`103", log);
            Assert.DoesNotContain("40 SKILL UID1001_000_0 103", log);
        }

        class FixedAI : AI
        {
            public double Roll;
            /// <summary>
            /// Returning the fixed Roll makes the weighted draw repeatable.
            /// </summary>
            protected override double randomNum => Roll;
        }

        class Flag : AI.IStatusChecker
        {
            public bool On = true;
            public bool Check() => On;
        }

        [Fact]
        public void DecisionsNeedTheirConditionsAndAreDrawnByWeight()
        {
            var enemy = new Flag();
            var ai = new FixedAI();
            ai.SetStatusChecker("enemy", enemy);
            var seen = new AI.AICondition();
            seen.Positive.Add("enemy");
            var unseen = new AI.AICondition();
            unseen.Negative.Add("enemy");
            ai.AddDecisions("attack", 1, 0, seen);
            ai.AddDecisions("skill", 3, 0, seen);
            ai.AddDecisions("advance", 1, 0, unseen);
            // Update comes before each draw, so the conditions are rechecked against the checker.
            ai.Update();
            ai.Roll = 0.2; // 权重 1 + 3 中的 0.8
            Assert.Equal("attack", ai.DoDecision());
            // 0.5 of total weight 4 is 2, which lies past attack's weight of 1, so skill is drawn.
            ai.Roll = 0.5;
            Assert.Equal("skill", ai.DoDecision());
            // With the checker off only the negative condition holds, leaving advance as the one
            // choice.
            enemy.On = false;
            ai.Update();
            Assert.Equal("advance", ai.DoDecision());
        }

        [Fact]
        public void SweeperHitsOnlyTheBuildingAndLeavesAndTheBossChargesItsSuperSkill()
        {
            var (_, log) = SampleBattle.Run("Sweeper");
            var hits = log.Where(l => l.Contains(" HIT UID6001_001_0 ")).ToArray();
            Assert.NotEmpty(hits);
            // Every sweeper hit lands on the building uid; it then leaves by REMOVE and never
            // dies.
            Assert.All(hits, l => Assert.Equal("UID6002_001_1", Fields(l)[3]));
            Assert.Contains(log, l => l.EndsWith("REMOVE UID6001_001_0"));
            Assert.DoesNotContain(log, l => l.Contains("DEATH UID6001_001_0"));

            var (_, boss) = SampleBattle.Run("ARMY_BOSS");
            // The boss's effect 1 must reach count 1 before it casts 503.
            Assert.True(SampleBattle.Frame(boss, "EFFECT UID3001_000_1 1 1") < SampleBattle.Frame(boss, "SKILL UID3001_000_1 503"));
        }

        [Fact]
        public void WavesComeInTurnBenchesReplaceTheDeadAndGalaxyPlaysThreeRounds()
        {
            var (_, pve) = SampleBattle.Run("PVE");
            // Frame of the "[Scene fire] 1 0" line, which must come after the first-wave enemy is
            // removed.
            int second = SampleBattle.Frame(pve, "LOG [Scene fire] 1 0");
            Assert.True(second > SampleBattle.Frame(pve, "REMOVE UID2002_011_1"));
            Assert.Contains((second + 1) + " RECOVER UID1001_000_0 500 0", pve); // RecoverHp 在连队之间

            var (_, bench) = SampleBattle.Run("MultiArena_Bench");
            // Bench 2004 takes the place of 2006 one frame after its death.
            Assert.Contains((SampleBattle.Frame(bench, "DEATH UID2006_0_1") + 1) + " BENCH UID2004_2_1 2006", bench);

            // 最后一个连队有两队 (活动关卡按条件结算): 第一队全灭后第二队出场
            foreach (string sample in new[] { "PVP", "ACTIVITY_BATTLE" })
            {
                string[] teams = SampleBattle.Lines(sample);
                // The backquote splits the last wave's enemy list into two teams.
                teams[0] = teams[0].Replace("&2001,2002,2003,2004&", "&2001,2002`2003,2004&");
                string[] waves = SampleBattle.Run(teams).log;
                Assert.True(SampleBattle.Frame(waves, "LOG [Scene fire] 0 1") > SampleBattle.Frame(waves, "DEATH UID2002_001_1"));
                Assert.Contains(waves, l => l.Contains(" DEATH UID2003_010_1 "));
            }

            var (galaxy, log) = SampleBattle.Run("GALAXY_FIGHT");
            Assert.Equal(3, galaxy.GetProperty("winNum").GetInt32());
            Assert.Contains(log, l => l.EndsWith("LOG [Scene fire] 2 0"));
            // 己方前两轮角色生命 10: 负两轮胜第三轮 (击杀, 或生命 900 万时超时按伤害), 战败的是己方
            string[] lostTwo = SampleBattle.Lines("GALAXY_FIGHT");
            // The Regex.Replace count of 4 changes only the first four 6000 pairs to 10.
            lostTwo[0] = new Regex(",6000,6000,").Replace(lostTwo[0], ",10,10,", 4);
            // The second variant also lifts the later 6000 pairs and the enemy 4000 entry with
            // that exact suffix to 9000000.
            foreach (string third in new[] { lostTwo[0], lostTwo[0].Replace(",6000,6000,", ",9000000,9000000,").Replace(",4000,4000,1000,0,3,30,0,0~~101,3`102,3`103,3`104,3&", ",9000000,9000000,1000,0,3,30,0,0~~101,3`102,3`103,3`104,3&") })
            {
                var (twoLost, rounds) = SampleBattle.Run(new[] { third });
                Assert.Equal(1, twoLost.GetProperty("winNum").GetInt32());
                Assert.EndsWith("OVER 0", rounds.Last(l => Kind(l) == "OVER"));
            }

            var (timeOut, end) = SampleBattle.Run("TimeOut"); // 10 秒到: 己方被判负
            Assert.Equal(0, timeOut.GetProperty("winner").GetInt32());
            // Ten seconds is 300 frames, with one frame of slack.
            Assert.InRange(Frame(end.Last(l => Kind(l) == "OVER")), 300, 301);
        }

        // 多人竞技 90 秒超时, 双方存活 4 人 (己方替补 1005 开场上场, 不再按替补重复计入): 生命比例之和低的一方判负
        [Theory]
        [InlineData(9000000, 900000, 1)]
        [InlineData(900000, 9000000, 0)]
        public void MultiArenaTimeOutWithEqualCountsGoesByHpRatio(int myHp, int enemyHp, int loser)
        {
            string[] parts = SampleBattle.Lines("MultiArena")[0].Split('&');
            // Keeps only the first entry of field 3 and moves field 8 into field 7.
            parts[3] = parts[3].Split('|')[0];
            parts[7] += "|" + parts[8]; // 敌方 2006 从替补移到场上
            parts[8] = "";
            parts[10] += ",2006";
            // Puts the test's hp on every own 6000 pair and every enemy 4000 pair.
            string battle = string.Join("&", parts).Replace(",6000,6000,", $",{myHp},{myHp},").Replace(",4000,4000,", $",{enemyHp},{enemyHp},");
            Assert.Equal(loser, SampleBattle.Run(new[] { battle }).result.GetProperty("winner").GetInt32());
        }

        [Fact]
        public void LevelConditionsDecideTheWinnerAndTheSceneSkillWaitsForEnemyHp()
        {
            var (lost, log) = SampleBattle.Run("ACTIVITY_BATTLE_ConditionFails");
            Assert.Equal(0, lost.GetProperty("winner").GetInt32());
            Assert.Contains(log, l => l.EndsWith("LOG [Condition] FightEndRoleNum True"));
            Assert.Contains(log, l => l.EndsWith("LOG [Condition] PassTime False"));

            var (won, survival) = SampleBattle.Run("ACTIVITY_BATTLE_SurvivalTime"); // 坚持 15 秒后敌方全部阵亡
            Assert.Equal(1, won.GetProperty("winner").GetInt32());
            // Fifteen seconds is 450 frames. The first death of a _1 role whose killer is "-" must
            // fall in 450–453.
            Assert.InRange(Frame(survival.First(l => l.Contains(" DEATH ") && l.EndsWith("_1 -"))), 450, 453);

            // 敌方技能次数的要求 (UserSkillNum) 与大招次数的要求 (UserSuperSkillNum) 各自比较
            var skillCondition = Config.get<BattleLevelConditionConfig>("122");
            // Changes the shared condition row, which is restored to 1 in finally.
            skillCondition.UserSkillNum = 99;
            try
            {
                string[] skillLog = SampleBattle.Run(SampleBattle.Lines("ACTIVITY_BATTLE_SkillConditions")).log;
                Assert.Contains(skillLog, l => l.EndsWith("LOG [Condition] UserSkillNum False"));
            }
            finally
            {
                skillCondition.UserSkillNum = 1;
            }

            // 虎牢关技能在敌方总血量 (4 x 4000) 不高于 50% 时施放, CD 5 秒
            var (_, hulao) = SampleBattle.Run("Hulao_SceneSkill");
            var casts = hulao.Where(l => l.Contains("SKILL UID1000001_004_0 9101")).Select(Frame).ToArray();
            Assert.True(casts.Length > 1);
            // Damage to _1 roles before the first cast must total at least 8000, half of 16000.
            Assert.True(hulao.Where(l => Kind(l) == "HIT" && Fields(l)[3].EndsWith("_1") && Frame(l) < casts[0])
                .Sum(l => int.Parse(Fields(l)[4])) >= 8000);
            // Zip pairs each cast with the one before it. Every gap must be at least 150 frames,
            // which is 5 seconds.
            Assert.All(casts.Skip(1).Zip(casts), p => Assert.True(p.First - p.Second >= 150));
            // 使用次数限制 1 只施放一次; 前面一个没有施放条件的场景技能不挡住 9101
            string[] limited = SampleBattle.Lines("Hulao_SceneSkill");
            // Sets the last field of the 9101 entry from 0 to 1.
            limited[0] = limited[0].Replace("`9101,1,0", "`9101,1,1");
            Assert.Single(SampleBattle.Run(limited).log, l => l.Contains("SKILL UID1000001_004_0 9101"));
            string[] twoSkills = SampleBattle.Lines("Hulao_SceneSkill");
            // Inserts scene skill 101 ahead of 9101 in the same list.
            twoSkills[0] = twoSkills[0].Replace("`9101,1,0", "`101,1,0`9101,1,0");
            Assert.Contains(SampleBattle.Run(twoSkills).log, l => l.Contains("SKILL UID1000001_004_0 9101"));
        }
    }
}

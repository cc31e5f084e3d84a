/*
 * Runs the PVP and Skills samples and checks what their logs show about target shapes, position
 * limits, marks, each bullet kind, static bullets, and summons. Two tests instead build a scene
 * the way the server does, through WebScene.Create. One of these checks a focus bullet's direction
 * directly, and the other runs the battle while watching visibility events. Assertions read log
 * fields by position through SampleBattle.Lines. Frames go 15 to half a second, as the windows
 * below use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static BattleSystem.Tests.SampleBattle;

namespace BattleSystem.Tests {
    /// <summary>
    /// 技能, 子弹, 召唤: 校验程序跑样例战斗, 看战斗记录 (TARGET 施放者 技能种类 目标 距离; SHOT/BEND 施放者 子弹ID x y 命中数;
    /// BHIT 施放者 子弹ID 目标; SUMMON uid 主人 持续时间; GONE uid)。
    /// Skills: 1001 (7001 冲刺攻击, 7003 指向范围), 1002 (7010 贯后箭, 7006 落雷阵), 1003 (7005 远程站位+标记 4, 7004 标记优先),
    /// 1004 (7008 召唤, 7007 间隔 0.5 秒的圆形)
    /// </summary>
    public class SkillTests {
        /// <summary>
        /// Lazy defers each log until first use, and SampleBattle.Run also caches plain samples.
        /// </summary>
        static readonly Lazy<string[]> pvp = new Lazy<string[]>(() => SampleBattle.Run("PVP").log);
        static readonly Lazy<string[]> skills = new Lazy<string[]>(() => SampleBattle.Run("Skills").log);

        [Fact]
        public void EverySkillKindPicksTheTargetsOfItsShapeAndHandsThemItsEffects() {
            // TARGET lines read "frame TARGET caster kind target distance", so t[3] is the kind
            // and t[5] the distance.
            var targets = Lines(pvp.Value.Concat(skills.Value).ToArray(), "TARGET");
            foreach (string kind in new[] { "SectorSkill", "TargetSkill", "RaySkill", "AggroSkill", "DirectivitySkill",
                "CircularSkill", "DirectivityAoeSkill", "SelfSkill", "MarkTargetSkill" }) {
                Assert.Contains(targets, t => t[3] == kind);
            }
            Assert.All(targets.Where(t => t[3] == "SectorSkill"), t => Assert.True(double.Parse(t[5]) < 3)); // 101: 半径 3
            // The 8.1 bound allows slight overshoot of the ray's length of 8.
            Assert.All(targets.Where(t => t[3] == "RaySkill"), t => Assert.True(double.Parse(t[5]) < 8.1));   // 202: 长 8 宽 2
            // A SelfSkill's target is always its own caster.
            Assert.All(targets.Where(t => t[3] == "SelfSkill"), t => Assert.Equal(t[2], t[4]));
            // 7007: 最大捕捉 3, 起效间隔 0.5 秒: 第 i (1..3) 个目标 0.5*i 秒 (15*i 帧, 下一帧结算) 后受击
            int cast = Frame(skills.Value, "TARGET UID1004_003_0 CircularSkill");
            var picked = Lines(skills.Value, "TARGET", "UID1004_003_0", "CircularSkill").Where(t => t[0] == cast.ToString()).ToList();
            Assert.Equal(3, picked.Count);
            for (int i = 0; i < 3; i++) {
                // Target i is hit at cast + 16 + 15*i, so a cast at 100 gives hits at 116, 131 and
                // 146. The trailing space stops a uid from matching a longer one.
                Assert.Contains($"{cast + 16 + 15 * i} HIT UID1004_003_0 {picked[i][4]} ", string.Join("\n", skills.Value));
            }
            // 冲刺/后撤只通知表现; 子弹技能与暴风雪技能发出子弹
            Assert.NotEmpty(Lines(skills.Value, "DASH", "UID1001_000_0"));
            Assert.NotEmpty(Lines(skills.Value, "BACK", "UID1001_000_0"));
            Assert.NotEmpty(Lines(skills.Value, "SHOT", "UID1002_001_0", "6102"));
            Assert.NotEmpty(Lines(skills.Value, "SHOT", "UID1002_001_0", "6101"));
        }

        [Fact]
        public void PositionLimitsAndMarksDecideTheTargets() {
            string[] log = skills.Value;
            // Until 2004 dies, at least one far-row enemy is alive to be picked.
            int farGone = Frame(log, "DEATH UID2004_003_1"); // 2003 先倒下, 之后只剩 2004 在远程站位
            var far = new[] { "UID2003_002_1", "UID2004_003_1" };
            // 7005: 站位限定 Far, 最大捕捉 1; 子弹 6102: 站位限定 Far, 穿过近/中排
            var aimed = Lines(log, "TARGET", "UID1003_002_0", "TargetSkill");
            // Before that frame, every 7005 target is a far-row enemy.
            Assert.All(aimed.Where(t => int.Parse(t[0]) < farGone), t => Assert.Contains(t[4], far));
            // There is at most one TARGET line per frame, which matches the maximum catch of 1.
            Assert.Equal(aimed.Count, aimed.Select(t => t[0]).Distinct().Count());
            // BHIT lines read "frame BHIT caster bullet target", so t[4] is the target hit.
            Assert.All(Lines(log, "BHIT", "UID1002_001_0", "6102").Where(t => int.Parse(t[0]) < farGone), t => Assert.Contains(t[4], far));
            // 7004: 带标记 4 (7005 挂上的 17001, 倒下时清除) 的活着的目标排在前面, 即使别人更近
            foreach (var mark in Lines(log, "TARGET", "UID1003_002_0", "MarkTargetSkill").Where(t => int.Parse(t[0]) < farGone)) {
                // marked is the target of the latest 7005 cast on a strictly earlier frame.
                string marked = aimed.Last(t => int.Parse(t[0]) < int.Parse(mark[0]))[4];
                // The check applies only if the marked target has no DEATH line at or before this
                // cast. A target that never died passes this test trivially.
                if (Lines(log, "DEATH", marked).All(d => int.Parse(d[0]) > int.Parse(mark[0])))
                    Assert.Equal(marked, mark[4]);
            }
        }

        [Fact]
        public void EveryBulletKindFliesAndHandsItsEffectsToWhatItHits() {
            string[] log = pvp.Value;
            for (int id = 601; id <= 608; id++) {
                // Each of the bullet IDs 601 to 608 must be both shot and ended at least once in
                // the PVP log.
                Assert.NotEmpty(Lines(log, "SHOT", null, id.ToString()));
                Assert.NotEmpty(Lines(log, "BEND", null, id.ToString()));
            }
            // 追踪 601: 命中目标即结束 (最大命中 1); 穿透 602: 最多 3 个, 同一帧碰到更多也一样 (Skills 里寒冰球放出的)
            Assert.All(Lines(log, "BHIT", null, "601"), h => Assert.Contains(Lines(log, "BEND", h[2], "601"), e => e[0] == h[0] && e[6] == "1"));
            // Both logs are scanned, because the Skills sample also releases 602 from the ice orb.
            Assert.All(Lines(log.Concat(skills.Value).ToArray(), "BEND", null, "602"), e => Assert.True(int.Parse(e[6]) <= 3));
            // 连锁 603: 第一发依次弹到 4 个不同目标 (1 + 最大命中 3)
            var shot = Lines(log, "SHOT", "UID1003_002_0", "603")[0];
            // The chain's first flight ends at the frame of its first BEND, and the hits up to
            // then must reach four distinct targets.
            int end = int.Parse(Lines(log, "BEND", "UID1003_002_0", "603")[0][0]);
            var chain = Lines(log, "BHIT", "UID1003_002_0", "603").Where(h => int.Parse(h[0]) <= end).Select(h => h[4]).ToList();
            Assert.Equal(4, chain.Distinct().Count());
            // 寒冰球 604: 停在敌方中心 (暴风雪), 每 0.5 秒从自身放出次级子弹 602
            var orb = Lines(log, "SHOT", "UID1002_001_0", "604")[0];
            // These are the first three 602 shots after the orb is fired.
            var subs = Lines(log, "SHOT", "UID1002_001_0", "602").Where(s => int.Parse(s[0]) > int.Parse(orb[0])).Take(3).ToList();
            // Each shot is paired with the one before it, so both gaps must be 15 frames, which is
            // 0.5 s.
            Assert.Equal(new[] { 15, 15 }, subs.Skip(1).Select((s, i) => int.Parse(s[0]) - int.Parse(subs[i][0])));
            // s[4] is the x coordinate, which must lie within 0.7 of the orb's launch x.
            Assert.All(subs, s => Assert.True(Math.Abs(double.Parse(s[4]) - double.Parse(orb[4])) < 0.7));
            // 聚焦 605: 落在目标身上跟随, 1.5 秒内每 0.5 秒 (0, 0.5, 1, 1.5) 和结束时把效果给目标 (距离 0)
            var focus = Lines(log, "SHOT", null, "605")[0];
            // The window (0, 45] frames is 1.5 s. Five zero-distance DirectivitySkill hits are
            // expected: four ticks plus the end.
            Assert.Equal(5, Lines(log, "TARGET", focus[2], "DirectivitySkill").Count(t => t[5] == "0"
                && int.Parse(t[0]) - int.Parse(focus[0]) is > 0 and <= 45));
            // 流矢 606: 飞到施放者前方 射程 10 处 (出手点在前方 0.6)
            var rove = Lines(log, "SHOT", "UID1003_002_0", "606")[0];
            var roveEnd = Lines(log, "BEND", "UID1003_002_0", "606")[0];
            // The distance from launch point to end point is rounded to one decimal: a range of 10
            // minus the 0.6 muzzle offset gives 9.4.
            Assert.Equal(9.4, Math.Round(Math.Sqrt(Math.Pow(double.Parse(roveEnd[4]) - double.Parse(rove[4]), 2) + Math.Pow(double.Parse(roveEnd[5]) - double.Parse(rove[5]), 2)), 1));
            // 抛物 607: 落地时的圆形技能打到落点周围
            var land = Lines(log, "BEND", null, "607").Select(e => e[0] + e[2]).ToHashSet();
            Assert.Contains(Lines(log, "TARGET", null, "CircularSkill"), t => land.Contains(t[0] + t[2]));
            // 回旋镖 608: 去程和回程各打一次同一目标, 回到施放者
            var boomerang = Lines(log, "BHIT", "UID1003_002_0", "608");
            // The first two hits share one target, one for the way out and one for the way back.
            Assert.True(boomerang.Count >= 2 && boomerang[0][4] == boomerang[1][4]);
            Assert.Contains(Lines(log, "BEND", "UID1003_002_0", "608"), e => e[6] == "2");
        }

        [Fact]
        public void StaticBulletHitsEachTargetOnce() {
            // 6101 (暴风雪放在远程站位中心, 1 秒): 两个远程目标各一次
            foreach (var shot in Lines(skills.Value, "SHOT", "UID1002_001_0", "6101")) {
                // The window of 0 to 30 frames covers the 1 s life of each 6101 placed. No target
                // may appear twice within it.
                var hits = Lines(skills.Value, "BHIT", "UID1002_001_0", "6101").Where(h => int.Parse(h[0]) - int.Parse(shot[0]) is >= 0 and <= 30).ToList();
                Assert.Equal(hits.Count, hits.Select(h => h[4]).Distinct().Count());
            }
            // At least one 6101 must end with 2 hits.
            Assert.Contains(Lines(skills.Value, "BEND", "UID1002_001_0", "6101"), e => e[6] == "2");
        }

        /// <summary>像服务器那样由样例的战斗行建场景 (未运行)</summary>
        static BattleScene Scene(string sample) {
            ErlKVMessage msg = new ErlKVMessage();
            // The first line of the sample is the battle data. fight_cmd stays empty, so no
            // commands are replayed.
            msg.addValue("format", Battle.BattleDataStrToErlArr(SampleBattle.Lines(sample)[0]));
            msg.addValue("fight_cmd", new ErlArray());
            msg.addValue("battle_version", new ErlString("1"));
            msg.addValue("battleLog", new ErlString("1"));
            return WebScene.Create(msg, false, out _, out _);
        }

        [Fact]
        public void FocusBulletOnItsTargetKeepsADirection() {
            // 聚焦 605 像技能发出时那样建好, 一出手就落在目标身上 (距离 0): 方向沿用目标的朝向, 不成 NaN
            BattleScene scene = Scene("PVP");
            BattleRole target = scene.RolesDic[1].Values.First();
            // The instance from config 605 is cast as FocusBullet. It takes side A's first role as
            // caster and side B's first role as target before it is added to the bullet manager.
            var bullet = (FocusBullet)((BulletConfig)ConfigManager.Instance.Get(ConfigManager.eConfigType.BulletConfig, 605)).CreateInstance(5, 0, 0, null);
            bullet.Init(scene.RolesDic[0].Values.First());
            bullet.DirectivityTarget = target;
            scene.BulletManager.AddDummyRole(bullet);
            // One manager update is enough for the bullet to be placed on its target and take a
            // direction.
            scene.BulletManager.Update();
            Assert.Equal(target.Dir, bullet.Dir);
        }

        [Fact]
        public void HidingOtherRolesLeavesTheCasterAndItsTargetsShown() {
            // 103 的圆形技能隐藏其他角色 0.5 秒: 施放者 1001 与目标不收到隐藏, 其余角色收到
            BattleScene scene = Scene("PVP");
            var hidden = new List<string>();
            foreach (BattleRole role in scene.RolesDic.SelectMany(d => d.Values).ToList()) {
                // The handlers are attached before the battle runs. They log "frame uid" whenever
                // a role is made invisible.
                role.AddEvent(BattleDef.eEvent.RoleVisible, args => { if (!(bool)args[0]) hidden.Add(scene.Frame + " " + role.Data.Uid); });
            }
            // getResult runs the whole battle on this scene, so the visibility handlers fire along
            // the way.
            new WebScene(scene).getResult();
            string[] log = scene.GetBattleLog(false).Split('\n');
            // Only the first CircularSkill by 1001 is checked.
            var cast = Lines(log, "TARGET", "UID1001_000_0", "CircularSkill")[0];
            Assert.Contains(hidden, h => h.StartsWith(cast[0] + " "));
            Assert.DoesNotContain(cast[0] + " UID1001_000_0", hidden);
            // Only the first target of that cast is checked as staying shown.
            Assert.DoesNotContain(cast[0] + " " + cast[4], hidden);
        }

        [Fact]
        public void SummonsComeWithDerivedPropsAndAIAndGoAtTheEndOfTheirLifetime() {
            string[] log = skills.Value;
            // 7008: 召唤物 10 x2 (4 秒后消失) 与 11 x1 (3 秒后倒下), 最多同时 3 个; 生命 500 + 主人生命 6000 x 0.1
            Assert.Equal(3, Lines(log, "SUMMON", null, "UID1004_003_0").Count(s => s[0] == "6"));
            // HP 1100 comes from 500 plus 10% of the owner's 6000.
            Assert.Contains("6 ADD S:4001,0,6|UID1004_003_0 0 1100", log);
            Assert.Contains(log, l => l.Contains("SKILL S:4001,0,6|UID1004_003_0 901")); // 召唤物自有 AI 与技能
            // For summons created on frame 87, GONE comes 120 frames (4 s) later and DEATH comes
            // 92 frames later.
            Assert.Equal(120, Frame(log, "GONE S:9001,0,87|") - 87);
            Assert.Equal(92, Frame(log, "DEATH S:4001,0,87|UID1004_003_0 -") - 87);
            int alive = 0;
            // Frames are grouped in log order. A running count of SUMMON minus GONE must stay
            // between 0 and 3; DEATH lines are not counted.
            foreach (var group in log.Select(l => l.Split(' ')).Where(p => p.Length > 2 && p[1] is "SUMMON" or "GONE").GroupBy(p => p[0])) {
                alive += group.Sum(p => p[1] == "SUMMON" ? 1 : -1);
                Assert.InRange(alive, 0, 3);
            }
        }
    }
}

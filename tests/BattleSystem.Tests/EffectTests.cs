/*
 * Checks battle effects in two ways: by running sample battles through SampleBattle.Run and
 * reading the text log, and by calling effect instances directly on role data. Log tests parse
 * EFFECT lines with Effects into Fx records and use AllStartAndEnd to require that each listed ID
 * is seen both starting and reaching count zero. The PVP and Effects sample logs are each produced
 * at most once and shared by every test that reads them. Direct tests build a scene with Scene or
 * use the Probe role, call Init on the effect before OnEffectStart or OnEffectTrigger, and then
 * assert on role data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Xml;
using Xunit;
using static BattleSystem.Tests.SampleBattle;
using Prop = BattleSystem.BattleRoleDef.eRoleProp;

namespace BattleSystem.Tests {
    /// <summary>
    /// 效果: 校验程序跑样例战斗, 看战斗记录 ("帧 EFFECT uid 效果ID 层数 状态位 生命 怒气", HIT, RECOVER, STATE, SKILL, DEATH)。
    /// Effects: 1001 (毒刃 18001/18006, 冰冻沉默 18002/18003, 变形 18004, 回春 18005) 对 2001 (免疫 18007, 毒层特效 18103) 与 2002,
    /// 两者普攻带 1% 最大生命伤害 18102, 2001 的技能给 1001 加易伤 18101
    /// </summary>
    public class EffectTests {
        /// <summary>
        /// Status bit masks. Each one is ANDed with the hexadecimal status field of an EFFECT line,
        /// and a bit counts as set when the result is non-zero.
        /// </summary>
        const uint Death = 0x1, Stun = 0x100, Freeze = 0x200, Shield = 0x20000, Silence = 0x10000, Polymorph = 0x400000, Revive = 0x1000000;

        /// <summary>
        /// One parsed EFFECT line. Start is true only when Count rose over the previous line for
        /// the same Uid and Id, so a stack drop or an unchanged count gives false even while Count
        /// is above zero.
        /// </summary>
        record Fx(int Frame, string Uid, uint Id, int Count, uint Status, long Hp, bool Start);

        /// <summary>
        /// Lazy runs each sample at most once and caches its log lines, so every test reading pvp
        /// or focus sees the same run.
        /// </summary>
        static readonly Lazy<string[]> pvp = new Lazy<string[]>(() => SampleBattle.Run("PVP").log);
        static readonly Lazy<string[]> focus = new Lazy<string[]>(() => SampleBattle.Run("Effects").log);

        /// <summary>
        /// Keeps only lines that split into exactly eight fields with EFFECT second, in log order.
        /// The dictionary holds the last count per (uid, effect ID), and an unseen pair counts as
        /// 0. For example, counts 2 then 1 on one pair give Start true then false. Field 5 is
        /// parsed as hexadecimal, field 7 is not kept, and a malformed number throws.
        /// </summary>
        static List<Fx> Effects(string[] log) {
            var counts = new Dictionary<(string, uint), int>();
            var list = new List<Fx>();
            foreach (string[] p in log.Select(l => l.Split(' ')).Where(p => p.Length == 8 && p[1] == "EFFECT")) {
                var key = (p[2], uint.Parse(p[3]));
                int count = int.Parse(p[4]);
                counts.TryGetValue(key, out int before);
                counts[key] = count;
                list.Add(new Fx(int.Parse(p[0]), p[2], key.Item2, count, Convert.ToUInt32(p[5], 16), long.Parse(p[6]), count > before));
            }
            return list;
        }

        /// <summary>
        /// For each ID, a start and a count-zero line must exist somewhere in the list. They may be
        /// on different roles and in either order.
        /// </summary>
        static void AllStartAndEnd(List<Fx> fx, params uint[] ids) {
            foreach (uint id in ids) {
                Assert.Contains(fx, e => e.Id == id && e.Start);
                Assert.Contains(fx, e => e.Id == id && e.Count == 0);
            }
        }

        [Fact]
        public void DamageAndHealing_HitHealAndKill() {
            List<Fx> fx = Effects(pvp.Value);
            AllStartAndEnd(fx, 1015, 1017, 1018, 1023, 1025, 1030, 1031, 1033, 1036, 1039, 1101, 1106, 1107);
            List<string[]> hits = Lines(pvp.Value, "HIT");
            // Field 5 of some HIT line must be "1" and field 6 of some HIT line must be "1"; the
            // two need not be the same line.
            Assert.Contains(hits, h => h[5] == "1");
            Assert.Contains(hits, h => h[6] == "1");
            Assert.Contains(Lines(pvp.Value, "RECOVER"), r => int.Parse(r[3]) > 0);
            // 每个死者先带上 DeathEffect(ID 0) 的死亡位, 之后生命为 0
            foreach (string[] death in Lines(pvp.Value, "DEATH")) {
                Fx dying = fx.First(e => e.Uid == death[2] && e.Id == 0 && (e.Status & Death) != 0);
                // First throws when no such line exists. The earliest one in log order must not
                // come after the DEATH frame.
                Assert.True(dying.Frame <= int.Parse(death[0]));
                // Only strictly later frames are checked, so lines on the death frame itself may
                // still carry hp.
                Assert.All(fx.Where(e => e.Uid == death[2] && e.Frame > int.Parse(death[0])), e => Assert.Equal(0, e.Hp));
            }
        }

        [Fact]
        public void StatsResourcesDefences_BuffShieldRageReflectDispel() {
            List<Fx> fx = Effects(pvp.Value);
            AllStartAndEnd(fx, 1001, 1003, 1006, 1007, 1021, 1022, 1026, 1034, 1040, 1041, 1047, 1050);
            Assert.Contains(fx, e => e.Id == 1004 && e.Start);
            Assert.Contains(fx, e => e.Id == 1035 && e.Start);
            Assert.All(fx.Where(e => e.Id == 1047 && e.Start), e => Assert.True((e.Status & Shield) != 0));
            // Passes if any line ending in " -1 150" has RECOVER as its kind field.
            Assert.Contains("RECOVER", pvp.Value.Where(l => l.EndsWith(" -1 150")).Select(l => l.Split(' ')[1]));
            // 反伤 10%: 命中后同帧被命中者反弹给攻击者
            List<string[]> hits = Lines(pvp.Value, "HIT");
            // Zip pairs each HIT with the next HIT line, whatever its frame. The second hit must
            // swap attacker and target, and its damage must be within 1 of a tenth of the first by
            // integer division: 1234 gives 123, so 122 to 124 pass.
            Assert.Contains(hits.Zip(hits.Skip(1)), h => h.First[2] == h.Second[3] && h.First[3] == h.Second[2]
                && Math.Abs(int.Parse(h.Second[4]) - int.Parse(h.First[4]) / 10) <= 1);
            // 驱散 1021 去掉标记 1 的驱散反噬 1022, 它再给持有者加 1101
            Fx dispel = fx.First(e => e.Id == 1022 && e.Count == 0 && fx.Any(d => d.Id == 1021 && d.Start && d.Uid == e.Uid && d.Frame == e.Frame));
            Assert.Contains(fx, e => e.Id == 1101 && e.Start && e.Uid == dispel.Uid && e.Frame == dispel.Frame + 1);
            // 易伤 18101 (Effects, 5 秒): 期间 1001 承受的百分比生命伤害 18102 翻倍 (6000 × 1% = 60 → 120)
            string[] log = focus.Value;
            List<Fx> weak = Effects(log).Where(e => e.Id == 18101).ToList();
            // Single throws unless the Effects log has exactly one start and one end of 18101,
            // which fixes the window [from, to).
            int from = weak.Single(e => e.Start).Frame, to = weak.Single(e => e.Count == 0).Frame;
            // Starting at index 1 keeps log[i - 1] in range. The searched text includes count 0,
            // and the line just before each match is taken as its HIT.
            List<string[]> pct = Enumerable.Range(1, log.Length - 1).Where(i => log[i].Contains(" EFFECT UID1001_000_0 18102 0 "))
                .Select(i => log[i - 1].Split(' ')).ToList();
            // The tuple compares kind and amount together. A hit framed inside [from, to) must
            // deal 120 and any other hit 60.
            Assert.All(pct, h => Assert.Equal(("HIT", int.Parse(h[0]) >= from && int.Parse(h[0]) < to ? "120" : "60"), (h[1], h[4])));
            // Both amounts must occur, so the test fails if every hit falls on one side of the
            // window.
            Assert.Equal(2, pct.Select(h => h[4]).Distinct().Count());
        }

        [Fact]
        public void Control_StatusesStopTheRoleFromActing() {
            string[] log = focus.Value;
            // Strips the frame field, so the STATE line may appear at any frame.
            Assert.Contains("STATE UID2002_001_1 FrozenBehavior", log.Select(l => l.Substring(l.IndexOf(' ') + 1)));
            Assert.Contains("STATE UID2002_001_1 StunBehavior", log.Select(l => l.Substring(l.IndexOf(' ') + 1)));
            // Replays the log in order and keeps the latest status word per role. A SKILL line
            // from a role with no earlier EFFECT line is not checked.
            var status = new Dictionary<string, uint>();
            int silenced = 0;
            foreach (string[] p in log.Select(l => l.Split(' '))) {
                if (p.Length == 8 && p[1] == "EFFECT")
                    status[p[2]] = Convert.ToUInt32(p[5], 16);
                if (p.Length > 3 && p[1] == "SKILL" && status.TryGetValue(p[2], out uint s)) {
                    // When a role casts, its last status must have no stun, freeze or polymorph
                    // bit, and skill 8013 must not be cast while the silence bit is set.
                    Assert.Equal(0u, s & (Stun | Freeze | Polymorph));
                    Assert.False(p[3] == "8013" && (s & Silence) != 0);
                }
                // This indexes instead of using TryGetValue, so an 8011 cast must come after at
                // least one EFFECT line of its role or the lookup throws.
                if (p.Length > 3 && p[1] == "SKILL" && p[3] == "8011" && (status[p[2]] & Silence) != 0)
                    silenced++;
            }
            Assert.True(silenced > 0);   // 沉默只禁技能, 普攻照常
            // 硬直与魅惑 (PVP): 被魅惑者打自己一方
            Assert.Contains(Lines(pvp.Value, "STATE"), s => s[3] == "StiffBehavior");
            var fascinated = new HashSet<string>();
            bool allyHit = false;
            foreach (string[] p in pvp.Value.Select(l => l.Split(' '))) {
                // Count 0 on effect 1027 removes the role from the set, and any other count adds
                // it.
                if (p.Length == 8 && p[1] == "EFFECT" && p[3] == "1027")
                    if (p[4] == "0") fascinated.Remove(p[2]); else fascinated.Add(p[2]);
                // The last uid character is treated as the side. A hit by a currently fascinated
                // role on a uid ending in the same character sets allyHit.
                allyHit |= p.Length > 3 && p[1] == "HIT" && fascinated.Contains(p[2]) && p[2][^1] == p[3][^1];
            }
            Assert.True(allyHit);
        }

        [Fact]
        public void ConditionsAndReactions_ApplyTheirIdsWhenDue() {
            List<Fx> fx = Effects(pvp.Value);
            AllStartAndEnd(fx, 1002, 1010, 1011, 1012, 1013, 1014, 1016, 1020, 1032, 1038, 1048, 1054, 1055);
            Assert.Contains(fx, e => e.Id == 1019 && e.Start);
            Assert.Contains(fx, e => e.Id == 1042 && e.Start);
            // 延迟 1 秒, 光环给友方加 1006, 自己出现 VisibleRole 时触发 1108, 敌方死亡时 SceneEvent 加怒气 1040, 狂化换普攻 111
            Assert.Contains(fx, d => d.Id == 1020 && d.Start && fx.Any(e => e.Id == 1037 && e.Start && e.Uid == d.Uid && e.Frame - d.Frame is 30 or 31));
            // Some 1006 start must be on a role that has no 1029 line at all.
            Assert.Contains(fx, e => e.Id == 1006 && e.Start && !fx.Any(h => h.Id == 1029 && h.Uid == e.Uid));
            // For each 1056 start on a role that ever had 1024, a 1108 start must appear on that
            // role in the same frame. If no such start exists, Assert.All passes without checking
            // anything.
            Assert.All(fx.Where(e => e.Id == 1056 && e.Start && fx.Any(t => t.Id == 1024 && t.Uid == e.Uid)),
                v => Assert.Contains(fx, e => e.Id == 1108 && e.Start && e.Uid == v.Uid && e.Frame == v.Frame));
            // Picks the first DEATH whose killer field is not "-" and for which some holder of
            // 1044 is on the other side, judged by the last uid character.
            string[] kill = Lines(pvp.Value, "DEATH").First(d => d[3] != "-" && fx.Any(e => e.Id == 1044 && e.Uid[^1] != d[2][^1]));
            // A 1040 start on a holder of 1044 must come 0 to 2 frames after that death.
            Assert.Contains(fx, e => e.Id == 1040 && e.Start && e.Frame - int.Parse(kill[0]) is >= 0 and <= 2 && fx.Any(s => s.Id == 1044 && s.Uid == e.Uid));
            // First throws if 1054 never starts. Any role must then cast 111 at a later frame.
            int switched = fx.First(e => e.Id == 1054 && e.Start).Frame;
            Assert.Contains(Lines(pvp.Value, "SKILL"), s => s[3] == "111" && int.Parse(s[0]) > switched);
        }

        [Fact]
        public void Presentation_StartsAndEndsWithoutTouchingTheState() {
            // 格挡震屏 1046 与首领的 1, 1005 见于 ARMY_BOSS
            List<Fx> fx = Effects(pvp.Value), boss = Effects(SampleBattle.Run("ARMY_BOSS").log);
            // These IDs must start and end without changing the status word.
            uint[] view = { 1008, 1009, 1028, 1037, 1043, 1045, 1049, 1053, 1056 };
            AllStartAndEnd(fx, view);
            AllStartAndEnd(boss, 1, 1005, 1046);
            foreach (List<Fx> list in new[] { fx, boss, Effects(focus.Value) }) {
                for (int i = 0; i < list.Count; i++) {
                    // For each start of these IDs, the status must equal that role's previous
                    // EFFECT status in the same list, or 0 when it is the role's first line.
                    if (view.Append(1005u).Append(1046u).Append(18103u).Contains(list[i].Id) && list[i].Start) {
                        Fx before = list.Take(i).LastOrDefault(e => e.Uid == list[i].Uid);
                        Assert.Equal(before?.Status ?? 0, list[i].Status);
                    }
                }
            }
            // 毒层特效 18103 (Effects, 2001): 毒 18001 层数变为 1, 2 时换对应特效, 随持有者结束时清除
            string[] log = focus.Value;
            List<int> shows = Enumerable.Range(1, log.Length - 1).Where(i => log[i].Contains(" SHOW ")).ToList();
            // Every SHOW except the last must directly follow an EFFECT line for 18001 on 2001 in
            // the same frame. That line's count must equal the SHOW line's last character, which
            // is appended as a char.
            Assert.All(shows.SkipLast(1), i => Assert.StartsWith(log[i].Split(' ')[0] + " EFFECT UID2001_000_1 18001 " + log[i][^1] + " ", log[i - 1]));
            Assert.Contains(shows, i => log[i].EndsWith(" effect/poison_2"));
            // The final SHOW ends in "-", which clears the effect on that role.
            Assert.EndsWith(" SHOW UID2001_000_1 -", log[shows[^1]]);
        }

        [Fact]
        public void CoverAndMaxCount() {
            List<Fx> fx = Effects(focus.Value);
            // 毒 最大叠加 2: 满层时最早的一层结束再加新的; 沉默 覆盖: 未结束时再中, 旧的结束换新的
            Assert.Equal(2, fx.Where(e => e.Id == 18001).Max(e => e.Count));
            // The pair must be adjacent in the EFFECT list, so no other effect line may come
            // between the drop to 1 and the return to 2.
            Assert.Contains(fx.Zip(fx.Skip(1)), p => p.First.Id == 18001 && p.First.Count == 1 && !p.First.Start && p.Second.Id == 18001 && p.Second.Count == 2);
            Assert.Equal(1, fx.Where(e => e.Id == 18003).Max(e => e.Count));
            // The end and the new start of 18003 must be adjacent EFFECT lines in the same frame;
            // the roles are not compared.
            Assert.Contains(fx.Zip(fx.Skip(1)), p => p.First.Id == 18003 && p.First.Count == 0 && p.Second.Id == 18003 && p.Second.Start && p.First.Frame == p.Second.Frame);
        }

        [Fact]
        public void IntervalTicksUntilTheDurationEnds() {
            // 回春 持续 6 秒 间隔 1 秒: 第 0..5 秒各回复一次, 第 6 秒结束
            Assert.Equal(new[] { "0", "30", "60", "90", "120", "150" },
                Lines(focus.Value, "RECOVER").Where(r => r[2] == "UID1001_000_0").Select(r => r[0]));
            // Single needs exactly one count-zero line for 18005 across all roles, at frame 180,
            // which is six seconds.
            Assert.Equal(180, Effects(focus.Value).Single(e => e.Id == 18005 && e.Count == 0).Frame);
        }

        [Fact]
        public void ImmunityBlocksByIdAndStripsStatusBits() {
            List<Fx> fx = Effects(focus.Value);
            // 2001 免疫 18004 (按类名与 ID), 18002 照常加上但去掉冰冻位; 2002 无免疫
            Assert.DoesNotContain(fx, e => e.Uid == "UID2001_000_1" && e.Id == 18004);
            Assert.Contains(fx, e => e.Uid == "UID2001_000_1" && e.Id == 18002 && e.Start);
            // Every EFFECT line of 2001 has the freeze bit clear, including the 18002 start.
            Assert.All(fx.Where(e => e.Uid == "UID2001_000_1"), e => Assert.Equal(0u, e.Status & Freeze));
            Assert.Contains(fx, e => e.Uid == "UID2002_001_1" && e.Id == 18004 && e.Start);
            Assert.Contains(fx, e => e.Uid == "UID2002_001_1" && (e.Status & Freeze) != 0);
        }

        [Fact]
        public void ReviveOnceWithItsShareOfHpThenDieForGood() {
            List<Fx> fx = Effects(pvp.Value).Where(e => e.Uid == "UID2002_001_1").ToList();
            // The first line with both the death and the revive bits set marks the death that the
            // revive answers.
            Fx dying = fx.First(e => (e.Status & (Death | Revive)) == (Death | Revive));
            // 涅槃 1041: 复活为 4000 × 0.3, 去掉复活位; 之后再死一次 (只一条 DEATH)
            Fx revived = fx.First(e => e.Id == 1041 && e.Count == 0);
            Assert.True(revived.Frame > dying.Frame);
            Assert.Equal(1200, revived.Hp);
            // The last EFFECT line in the revive frame, not necessarily the 1041 line, must have
            // both bits cleared.
            Assert.Equal(0u, fx.Last(e => e.Frame == revived.Frame).Status & (Death | Revive));
            Assert.Single(Lines(pvp.Value, "DEATH"), d => d[2] == "UID2002_001_1");
        }

        [Fact]
        public void InitialBuffsOfThePackStartOnTheirRoles() {
            // 字符串形式不带属性: 像服务器那样组 ErlKVMessage, 给 2001 加初始状态 b1051 (眩晕)
            ErlArray format = Battle.BattleDataStrToErlArr(SampleBattle.Lines("PVP")[0]);
            // Walks the nested arrays to the role entry that the assertions below expect to become
            // UID2001_000_1.
            ErlArray role = (ErlArray)((ErlArray)((ErlArray)format.Value[2]).Value[1]).Value[0];
            // Slot 1 becomes a one-entry list holding the buff ID string and a pair of strings.
            role.Value[1] = new ErlArray(new ErlArray(new ErlString("b1051"), new ErlArray(new ErlString("3"), new ErlString("0"))));
            ErlKVMessage msg = new ErlKVMessage();
            msg.addValue("format", format);
            msg.addValue("fight_cmd", new ErlArray());
            msg.addValue("battle_version", new ErlString("1"));
            msg.addValue("battleLog", new ErlString("1"));
            // The log is read from the scene after WebScene.getResult and split into lines like
            // the sample logs.
            BattleScene scene = WebScene.Create(msg, false, out _, out _);
            new WebScene(scene).getResult();
            string[] log = scene.GetBattleLog(false).Split('\n');
            // The stun must start at frame 0 with the stun bit already set.
            Assert.Contains(Effects(log), e => e.Uid == "UID2001_000_1" && e.Id == 1051 && e.Start && e.Frame == 0 && (e.Status & Stun) != 0);
            Assert.Contains("0 STATE UID2001_000_1 StunBehavior", log);
        }

        // 以下直接调用效果: 场景按 PVP 样例建好并初始化, 不运行
        static BattleScene Scene() {
            // Init prepares the scene but no frame runs, so roles keep their configured starting
            // values.
            WebScene.InitBattleSystem();
            BattleScene scene = Battle.createBattleScene(SampleBattle.Lines("PVP")[0], true, null);
            scene.Init();
            return scene;
        }

        // 只记下加给它的效果 ID, 不开始它们
        class Probe : BattleRole {
            /// <summary>
            /// Holds the IDs passed to AddEffects. The override does not call the base, so nothing
            /// is started or attached to the role.
            /// </summary>
            public List<uint> Added = new List<uint>();

            public Probe() {
                // Gives the probe role data from role config 1001 and an empty FuseSkill map,
                // without any scene.
                Data = new BattleRoleData { DB = Config.get<BattleRoleConfig>("1001"), FuseSkill = new Dictionary<string, string>() };
            }

            public override void AddEffects(params BattleEffect[] effects) {
                Added.AddRange(effects.Select(e => e.ID));
            }
        }

        [Fact]
        public void CheckSelf_PassesOnlyOnTheCaster() {
            WebScene.InitBattleSystem();
            var config = new BattleEffectConfig(90001);
            // Builds effect 90001 from inline XML as a CheckEffect with camp type Self, pass ID
            // 1040 and fail ID 1101.
            config.FromScript_mono(MonoXmlUtils.ParseRecords("<root><效果 id=\"90001\" type=\"CheckEffect\"><脚本参数><阵营类型 value=\"Self\"/>"
                + "<指定ID><效果 id=\"1040\"/></指定ID><失败ID><效果 id=\"1101\"/></失败ID></脚本参数></效果></root>")[0], false);
            // 阵营类型 Self: 只有施放者自己通过, 其他角色得到失败ID
            Probe caster = new Probe(), other = new Probe();
            foreach (Probe target in new[] { caster, other }) {
                // A fresh instance per target, each with caster as its owner, so only the target
                // differs between the two runs.
                var check = (BattleEffect)config.CreateInstance();
                check.Init(caster);
                check.OnEffectStart(target, target.Data);
            }
            Assert.Equal(new uint[] { 1040 }, caster.Added);
            Assert.Equal(new uint[] { 1101 }, other.Added);
        }

        [Fact]
        public void IdBuff_HpAndXpChangeOnceAtStartAndStay() {
            BattleScene scene = Scene();
            BattleRole role = scene.RolesDic[1]["UID2001_000_1"];
            // Adds an instance of 90001 and updates the role before the IdBuff runs, since the
            // buff's TriggerId is 90001.
            role.AddEffects(new BattleEffect(90001));
            role.Update();
            // Hp and Xp are set after Update, so the arithmetic starts from 3000 and 500.
            role.Data.Set(Prop.Hp, 3000);
            role.Data.Set(Prop.Xp, 500);
            var buff = new IdBuffEffect(0, 0, 0, 0, null, null) { TriggerId = 90001 };
            buff.AllPropertys.Add(new IdBuffEffect.Propertys { Property = Prop.Hp, PropertyValue = new ConstantLevelVar<double>(100) });
            // MultBuff makes the Xp entry a factor, 500 × 1.5 = 750, while the Hp entry adds 100
            // to give 3100.
            buff.AllPropertys.Add(new IdBuffEffect.Propertys { Property = Prop.Xp, PropertyValue = new ConstantLevelVar<double>(1.5), MultBuff = true });
            buff.Init(role);

            // 生命 +100, 怒气 ×1.5 只在开始时改一次, 结束时不还原 (同 BuffEffect)
            buff.OnEffectStart(role, role.Data);
            Assert.Equal((3100, 750), (role.Data[Prop.Hp], role.Data[Prop.Xp]));
            buff.OnEffectEnd(role, role.Data);
            Assert.Equal((3100, 750), (role.Data[Prop.Hp], role.Data[Prop.Xp]));
        }

        [Fact]
        public void Rage_SameAmountOnEveryTrigger() {
            BattleScene scene = Scene();
            BattleRole role = scene.RolesDic[0]["UID1001_000_0"];
            // The 0.5 factor on special prop 20 is the × 0.5 in the sum below.
            role.Data.SetSpecialPropsFactor(20, 0.5);
            // 场景化: 本场景我方怒气加成 2 倍
            BattlePropAdditionalConfig row = Config.get<BattlePropAdditionalConfig>(scene.DB.id);
            // Saves the shared config row's dictionary so the finally block can put it back for
            // other tests.
            Dictionary<string, string> camp0Prop = row.camp0Prop;
            row.camp0Prop = new Dictionary<string, string> { { "MaxXp", "2" } };
            try {
                var rage = new RageEffect(0, 0, 0, 0, null, null) { RageValue = new ConstantLevelVar<int>(100), DirectAdd = 10, SceneAdd = true, Duration = 10 };
                rage.Init(role);
                rage.OnEffectStart(role, role.Data);
                // 怒气 200 起, 每次 (100 × 0.5 + 10) × 2 = 120
                foreach (long xp in new long[] { 320, 440, 560 }) {
                    // Each trigger adds the same 120, so the totals run 320, 440, 560.
                    rage.OnEffectTrigger(role, role.Data);
                    Assert.Equal(xp, role.Data[Prop.Xp]);
                }
            } finally {
                row.camp0Prop = camp0Prop;
            }
        }

        [Fact]
        public void PercentDamage_PhysicalIsReducedByPhysicalArmour() {
            BattleScene scene = Scene();
            BattleRole caster = scene.RolesDic[0]["UID1001_000_0"], target = scene.RolesDic[1]["UID2001_000_1"];
            caster.Data.SetInitValue((int)Prop.PAttackStrength, 1000);
            // Both piercings and magic armour are zeroed, so only physical armour 1000 against
            // attack strength 1000 shapes the result.
            caster.Data.SetInitValue((int)Prop.PPiercing, 0);
            caster.Data.SetInitValue((int)Prop.MPiercing, 0);
            target.Data.SetInitValue((int)Prop.PArmor, 1000);
            target.Data.SetInitValue((int)Prop.MArmor, 0);
            var effect = new PercentDamageEffect(0, 0, 0, 0, null, null) { AtkType = BattleRoleDef.eRoleAtkType.Physical, AtkFactor = new ConstantLevelVar<double>(0.1), Type = Prop.MaxHp, IgnorMask = 6 };
            effect.Init(caster);
            effect.OnEffectStart(target, target.Data);
            // Start and then one trigger. 10% of max hp 4000 is 400, and 400 / 2 = 200 is taken
            // from hp.
            effect.OnEffectTrigger(target, target.Data);

            // 4000 × 10% / (1 + 物防 1000 / 物攻强度 1000)
            Assert.Equal(4000 - 200, target.Data[Prop.Hp]);
        }

        [Fact]
        public void AlliesRemain_CheckedWithItsCountAtStart() {
            BattleScene scene = Scene();
            // 阵营 1 在场 4 人: 剩余不多于 4 人, 一开始就触发
            Probe target = new Probe { Faction = 1, Scene = scene };
            var effect = new SceneEventEffect(0, 0, 0, 0, null, null) { EventType = SceneEventEffect.eEventType.AlliesRemain, Param = "4" };
            // Effect 1040 is what the event applies, so the probe records its ID.
            effect.Effects.Add((BattleEffectConfig)ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, 1040));
            effect.Init(target);
            effect.OnEffectStart(target, target.Data);
            // Exactly one 1040 must be recorded after start plus one trigger.
            effect.OnEffectTrigger(target, target.Data);
            Assert.Equal(new uint[] { 1040 }, target.Added);
        }

        [Fact]
        public void RoleData_FactorChangeKeepsTheFixedValue_SetBeforeTakingTheField() {
            WebScene.InitBattleSystem();
            // 1050 伤害提升: 固定值 0, 系数 +0.05
            Probe target = new Probe();
            var effect = (BattleEffect)((BattleEffectConfig)ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, 1050)).CreateInstance();
            effect.Init(target);
            effect.OnEffectStart(target, target.Data);
            // true reads the factor, 1 + 0.05; the fixed part, read with false, stays 0.
            Assert.Equal(1.05, target.Data.GetSpecialProps((int)BattleRoleDef.SpecialProp.FinalDamageAdd, true), 6);
            Assert.Equal(0, target.Data.GetSpecialProps((int)BattleRoleDef.SpecialProp.FinalDamageAdd));

            // 未上场 (没有角色对象) 的数据
            var data = new BattleRoleData();
            data.Set(Prop.Hp, 100);
            data.Set(Prop.Xp, 100);
        }
    }
}

/*
 * Checks BattleUtils rules directly on hand-built roles: the damage formula, dodge, crit and block
 * correction, shields, reflected damage, and target filtering and sorting. Data builds role data
 * with a position type and initial props, and Role places a role on the x axis with a hate value.
 * Cases that depend on random draws use fixed RandomEx seeds and first assert where the seed's
 * first draw falls, so a change to the generator shows up there.
 */
using System.Collections.Generic;
using Xunit;
using Prop = BattleSystem.BattleRoleDef.eRoleProp;
using Collision = BattleSystem.BattleDef.eDamageCollisionType;

namespace BattleSystem.Tests
{
    // BattleUtils 的规则, 按效果, 技能和子弹调用它们的方式调用
    public class BattleRulesTests
    {
        // Types[3] 为站位: 1 近, 2 中, 3 远
        static BattleRoleData Data(int pos, params (Prop, long)[] props)
        {
            var data = new BattleRoleData { DB = new BattleRoleConfig { Types = new[] { 1, 1, 1, pos, 1, 1 } }, FuseSkill = new Dictionary<string, string>() };
            foreach (var (prop, value) in props)
            {
                data.SetInitValue((int)prop, value);
            }
            return data;
        }

        static BattleRole Role(double x, int pos = 1, long hate = 0)
        {
            var role = new BattleRole { Data = Data(pos, (Prop.Hate, hate)) };
            // y is 0 for every role, so distances are differences in x.
            role.Pos = new Vector2f(x, 0);
            return role;
        }

        [Fact]
        public void DamageIsAttackTimesFactorPlusExtrasReducedByArmour()
        {
            var caster = Data(1, (Prop.PAttackStrength, 1000), (Prop.MaxHp, 2000));
            var target = Data(1, (Prop.PArmor, 500));
            var pros = new List<DamageEffect.ExtraPro> { new DamageEffect.ExtraPro { ExtraProp = Prop.MaxHp, ExtraPropFactor = new ConstantLevelVar<double>(0.1) } };

            // (1000 x 1.5 + 100 + 2000 x 0.1) / (1 + 500 / 1000)
            Assert.Equal(1200, BattleUtils.CalculateDamage(caster, target, BattleRoleDef.eRoleAtkType.Physical, 1.5, Prop.Null, 0, 100, 1, false, pros, 1, 0, 0), 6);
            // With the boolean argument set, the result is 1800, which equals the numerator above
            // without the divisor of 1.5.
            Assert.Equal(1800, BattleUtils.CalculateDamage(caster, target, BattleRoleDef.eRoleAtkType.Physical, 1.5, Prop.Null, 0, 100, 1, true, pros, 1, 0, 0), 6);
        }

        [Fact]
        public void DodgeZeroesTheDamageUnlessTheIgnoreMaskSkipsIt()
        {
            var caster = Data(1);
            var target = Data(1, (Prop.Dodge, 1000));
            Assert.True(new RandomEx(3).NextDouble() < 0.33);
            uint mask;

            // The first draw of seed 3 falls under the dodge chance that Dodge 1000 gives, so the
            // damage drops to 0 and only the Dodge bit is set.
            Assert.Equal(0, BattleUtils.CorrectionDamage(caster, target, 100, new RandomEx(3), out mask));
            Assert.Equal((uint)Collision.Dodge, mask);

            // DamageEffect 默认 IgnorMask 1: 不判定闪避
            Assert.Equal(100, BattleUtils.CorrectionDamage(caster, target, 100, new RandomEx(3), out mask, 1u));
            Assert.Equal(0u, mask);
        }

        [Fact]
        public void ForcedCritMultipliesAndBlockHalves()
        {
            var caster = Data(1, (Prop.CritHurt, 5000));
            var target = Data(1, (Prop.Block, 1000));
            Assert.True(new RandomEx(3).NextDouble() < 0.66);
            uint mask;

            // The seventh argument forces a crit: CritHurt 5000 takes 100 to 250, and the block
            // halves that to 125, setting both bits.
            Assert.Equal(125, BattleUtils.CorrectionDamage(caster, target, 100, new RandomEx(3), out mask, 1u, true), 6);
            Assert.Equal((uint)(Collision.Crit | Collision.Block), mask);
        }

        [Fact]
        public void CritRateIsCappedUnlessBreakthrough()
        {
            var caster = Data(1, (Prop.Crit, 1000));
            var target = Data(1);
            Assert.True(new RandomEx(1).NextDouble() >= 0.33);
            uint mask;

            // Without the breakthrough flag, the capped crit rate stays under the draw and the
            // damage is unchanged; with the flag, Crit 1000 crits and doubles 100 to 200.
            Assert.Equal(100, BattleUtils.CorrectionDamage(caster, target, 100, new RandomEx(1), out mask, 1u), 6);
            Assert.Equal(200, BattleUtils.CorrectionDamage(caster, target, 100, new RandomEx(1), out mask, 1u, false, true), 6);
        }

        [Fact]
        public void ShieldsAbsorbInTurnUntilUsedUp()
        {
            var target = Role(0);
            var amount = new ShieldEffect(0, 0, 0, 0, null, null) { sumShield = 50, RealShield = 50 };
            var hits = new ShieldEffect(0, 0, 0, 0, null, null) { RealCount = 1 };
            target.Shields().Add(amount);
            target.Shields().Add(hits);

            // Shields absorb in list order: the 50-point shield takes 30 and keeps 20, and nothing
            // passes through.
            Assert.Equal(0, BattleUtils.ApplyShield(target, 30));
            Assert.Equal(20, amount.RealShield);
            // The 20 points left go first, and the one-hit shield takes the rest and uses up its
            // count; after that no shield is left, so all 40 pass through.
            Assert.Equal(0, BattleUtils.ApplyShield(target, 100));
            Assert.Equal(0u, hits.RealCount);
            Assert.Equal(40, BattleUtils.ApplyShield(target, 40));
        }

        [Fact]
        public void BackDamageReflectsPartAndTheTargetBearsTheRest()
        {
            var attacker = Role(0);
            var target = Role(1);
            target.BackDamages().Add(new BackDamageEffect(0, 0, 0, 0, null, null) { BackDamageRate = 0.3, BearDamageRate = 0.7 });
            double damage = 100;

            // Returns the reflected 30 percent of 100, and cuts the damage passed by ref to the
            // borne 70.
            Assert.Equal(30, BattleUtils.ApplyBackDamage(attacker, target, ref damage));
            Assert.Equal(70, damage, 6);
        }

        [Fact]
        public void FilterKeepsTargetsInRangeAndInTheLimitedPositions()
        {
            var caster = Role(0);
            var near = Role(1, 1);
            var far = Role(2, 3);
            var farAway = Role(10, 3);

            var targets = new List<BattleAvatar> { near, far, farAway };
            // Range 9 drops farAway at 10, and the position limit drops near, leaving only far.
            BattleUtils.BattleTargetFilter(caster, targets, 9, 4u, 1u | 4u);
            Assert.Equal(new List<BattleAvatar> { far }, targets);

            // 场上没有远程角色时不再限制; 范围 0 即不限制
            targets = new List<BattleAvatar> { near, farAway };
            BattleUtils.BattleTargetFilter(caster, targets, 0, 4u, 1u);
            Assert.Equal(new List<BattleAvatar> { near, farAway }, targets);
        }

        [Fact]
        public void SortPutsHighestHateFirstThenNearest()
        {
            var caster = Role(0);
            var a = Role(3);
            var b = Role(1);
            var c = Role(5, 1, 10);
            var targets = new List<BattleAvatar> { a, b, c };

            // c leads on hate 10; a and b tie at 0, and the nearer b comes first.
            BattleUtils.BattleTargetSort(caster, targets, BattleRoleDef.eTargetSelectType.Aggro, BattleRoleDef.eSortType.HightToLow);
            Assert.Equal(new List<BattleAvatar> { c, b, a }, targets);
        }
    }
}

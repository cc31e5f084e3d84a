/*
 * Static battle formulas, stateless apart from the random draws they make. CalculateDamage builds
 * a raw hit from attack strength, skill factors, armor and per-ten-thousand bonuses.
 * CorrectionDamage rolls dodge, crit and block on a hit, and ApplyShield and ApplyBackDamage split
 * a hit between shields, the target and reflected damage. CalculateHeal mirrors the damage formula
 * for healing. BattleTargetFilter and BattleTargetSort shape target lists, and GetCenter reuses
 * BattleTargetFilter to find a skill origin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prop = BattleSystem.BattleRoleDef.eRoleProp;
using Collision = BattleSystem.BattleDef.eDamageCollisionType;

namespace BattleSystem
{
    /// <summary>
    /// 战斗结算规则: 伤害, 命中修正, 护盾, 反伤, 治疗, 目标筛选与排序
    /// </summary>
    public static class BattleUtils
    {
        /// <summary>
        /// Magic attacks use the magic versions of every stat. For example, attack 1000, factor 1.5
        /// and fixed 200 give 1700; armor 600 × rate 1 minus piercing 100 leaves 500, so 1700 / (1
        /// + 500/1000) ≈ 1133; a hurt bonus of 2000 then gives ≈ 1360.
        /// </summary>
        public static double CalculateDamage(BattleRoleData caster, BattleRoleData target, BattleRoleDef.eRoleAtkType atkType,
            double atkFactor, Prop extraProp, double extraPropFactor, double fixDamage, double targetArmorRate, bool ignoreDef,
            List<DamageEffect.ExtraPro> pros, uint level, uint passiveLevel, uint extraLv)
        {
            bool physical = atkType == BattleRoleDef.eRoleAtkType.Physical;
            double attack = caster[physical ? Prop.PAttackStrength : Prop.MAttackStrength];

            // 攻击强度 × 攻击系数 + 固定伤害 + 加成属性 × 系数
            double damage = attack * atkFactor + fixDamage;
            if (extraProp != Prop.Null)
            {
                damage += caster[extraProp] * extraPropFactor;
            }
            if (pros != null)
            {
                foreach (var pro in pros)
                {
                    // Each extra factor is resolved from the skill, passive and extra levels plus
                    // the caster's FuseSkill, so one entry can scale differently per skill level.
                    damage += caster[pro.ExtraProp] * pro.ExtraPropFactor.Get(level, passiveLevel, extraLv, caster.FuseSkill);
                }
            }

            // 护甲减伤(同百分比伤害): 伤害 / (1 + (目标护甲 × 防御率 - 穿透) / 攻击强度)
            if (!ignoreDef)
            {
                double def = target[physical ? Prop.PArmor : Prop.MArmor] * targetArmorRate - caster[physical ? Prop.PPiercing : Prop.MPiercing];
                if (def > 0)
                {
                    // Clamping attack to at least 1 avoids dividing by zero. When piercing exceeds
                    // armor, def is negative and the whole step is skipped, so piercing never
                    // raises damage.
                    damage /= 1 + def / Math.Max(attack, 1);
                }
            }

            // 造成与承受的伤害加成, 万分比
            damage *= 1 + (caster[physical ? Prop.PHurtAdd : Prop.MHurtAdd] + target[physical ? Prop.BePHurtAttackAdd : Prop.BeMHurtAttackAdd]) / 10000.0;
            // Bonuses summing below -10000 make the multiplier negative, and this clamp turns that
            // into 0.
            return Math.Max(damage, 0);
        }

        /// <summary>
        /// 闪避/暴击/格挡修正, collisionMask 返回发生的 eDamageCollisionType; ignorMask 中的位跳过对应判定
        /// </summary>
        public static double CorrectionDamage(BattleRoleData caster, BattleRoleData target, double damage, RandomEx random,
            out uint collisionMask, uint ignorMask = 0, bool forceCrit = false, bool moreCritFactor = false)
        {
            // The mask is reset so it reports only what happened on this call.
            collisionMask = 0;

            // 闪避: 伤害为0
            if ((ignorMask & (uint)Collision.Dodge) == 0 && CheckDodge(target, caster, random))
            {
                collisionMask |= (uint)Collision.Dodge;
                // A dodge returns at once, so the crit and block rolls are not made and fewer
                // random numbers are drawn.
                return 0;
            }

            // 暴击率 (暴击 - 抗暴) / (抗暴 + 1), 上限0.33, 突破暴击无上限; 暴击倍率 2 + 暴伤/10000
            double crit = (caster[Prop.Crit] - target[Prop.ResistCrit]) / (target[Prop.ResistCrit] + 1.0);
            if (!moreCritFactor)
            {
                crit = Math.Min(crit, 0.33);
            }
            // forceCrit short-circuits the check, so it ignores the Crit bit in ignorMask and
            // draws no random number.
            if (forceCrit || ((ignorMask & (uint)Collision.Crit) == 0 && random.NextDouble() < crit))
            {
                collisionMask |= (uint)Collision.Crit;
                // CritHurt 5000 gives ×2.5.
                damage *= 2 + caster[Prop.CritHurt] / 10000.0;
            }

            // 格挡率 (格挡 - 破击) / (格挡 + 1), 上限0.66; 格挡伤害减半
            if ((ignorMask & (uint)Collision.Block) == 0
                && random.NextDouble() < Math.Min((target[Prop.Block] - caster[Prop.BreakHit]) / (target[Prop.Block] + 1.0), 0.66))
            {
                collisionMask |= (uint)Collision.Block;
                // Crit and block can both apply, for example ×2.5 then ×0.5 gives ×1.25.
                damage *= 0.5;
            }

            return damage;
        }

        /// <summary>
        /// 闪避率 (闪避 - 命中) / (闪避 + 1), 上限0.33
        /// </summary>
        public static bool CheckDodge(BattleRoleData target, BattleRoleData caster, RandomEx random)
        {
            // Example: dodge 50 against hit 20 gives 30 / 51 ≈ 0.59, capped at 0.33.
            return random.NextDouble() < Math.Min((target[Prop.Dodge] - caster[Prop.Hit]) / (target[Prop.Dodge] + 1.0), 0.33);
        }

        /// <summary>
        /// 目标身上的护盾依次吸收伤害, 返回剩余伤害
        /// </summary>
        public static double ApplyShield(BattleAvatar target, double damage)
        {
            // The target must actually be a BattleRole, or the cast throws. Shields absorb in the
            // order Shields() returns them.
            foreach (var shield in ((BattleRole)target).Shields())
            {
                if (damage <= 0)
                {
                    break;
                }

                if (shield.sumShield == 0)
                {
                    // 次数护盾: 每次整次吸收
                    if (shield.RealCount > 0)
                    {
                        shield.RealCount--;
                        // A count shield cancels the whole hit whatever its size and uses one
                        // charge; a shield with no charges left is skipped.
                        damage = 0;
                    }
                    continue;
                }

                // 数值护盾: 吸收不超过剩余量; 带次数的, 次数用完即失效
                double absorb = Math.Min(damage, shield.RealShield);
                // Drained value shields are skipped without using a charge.
                if (absorb <= 0)
                {
                    continue;
                }
                shield.RealShield -= absorb;
                damage -= absorb;
                // A RealCount of 0 means no charge limit. Example: 300 shield with 2 charges
                // against 500 damage absorbs 300, leaves 200, and keeps 1 charge.
                if (shield.RealCount > 0 && --shield.RealCount == 0)
                {
                    shield.RealShield = 0;
                }
            }
            return damage;
        }

        /// <summary>
        /// 目标的反伤: 按反弹比例累计反弹给攻击者的伤害, 目标只承受承受比例; 返回反弹伤害
        /// </summary>
        public static int ApplyBackDamage(BattleRole attacker, BattleAvatar target, ref double damage)
        {
            double dealt = damage;
            double back = 0;
            foreach (var backDamage in ((BattleRole)target).BackDamages())
            {
                // Each reflect entry reflects from the original hit, while bear rates multiply.
                // Two entries of back 0.2 and bear 0.8 on 1000 reflect 400 and leave 640.
                back += dealt * backDamage.BackDamageRate;
                damage *= backDamage.BearDamageRate;
            }

            // 反伤抵抗: 攻击者生命比例不高于 HpRate 时, 反伤减免 ResistRate
            foreach (var resist in attacker.BackDamageResists())
            {
                if (attacker.Data[Prop.Hp] <= attacker.Data[Prop.MaxHp] * resist.HpRate)
                {
                    // Every matching resist multiplies in, so two 0.5 resists leave a quarter.
                    back *= 1 - resist.ResistRate;
                }
            }
            // The cast truncates toward zero.
            return (int)back;
        }

        /// <summary>
        /// pros must be non-null here, unlike in CalculateDamage. Each extra property can carry
        /// several factors, and all of them are summed.
        /// </summary>
        public static double CalculateHeal(BattleRoleData caster, BattleRoleData target, Prop healProp, double healPropFactor,
            double fixHeal, BattleRole targetRole, List<HealEffect.ExtraPro> pros, uint level, uint passiveLevel, uint extraLv)
        {
            // 治疗属性 × 系数 + 固定治疗 + 加成属性 × 系数
            double heal = fixHeal;
            if (healProp != Prop.Null)
            {
                heal += caster[healProp] * healPropFactor;
            }
            foreach (var pro in pros)
            {
                foreach (var factor in pro.ExtraPropFactor)
                {
                    heal += caster[pro.ExtraProp] * factor.Get(level, passiveLevel, extraLv, caster.FuseSkill);
                }
            }

            // 治疗与受治疗加成(万分比), 乘目标的治疗转换系数
            heal *= (1 + (caster[Prop.HealAdd] + target[Prop.BeHealAdd]) / 10000.0) * targetRole.HealFactor;
            return Math.Max(heal, 0);
        }

        /// <summary>
        /// 去掉距离平方超过 rangeSquared (不大于0不限距离) 和站位不符的目标;
        /// 限定站位 posLimitMask 在场上已无角色(与 skillPosMask 无交集)时不再限定站位
        /// </summary>
        public static void BattleTargetFilter(BattleAvatar avatar, List<BattleAvatar> targets, double rangeSquared, uint posLimitMask, uint skillPosMask)
        {
            // Example: posLimitMask 0b010 with skillPosMask 0b001 do not overlap, so every
            // position passes and only range filtering applies.
            uint posMask = (posLimitMask & skillPosMask) != 0 ? posLimitMask : uint.MaxValue;
            // Comparing squared distances avoids a square root; rangeSquared must therefore
            // already be squared.
            targets.RemoveAll(target => (rangeSquared > 0 && avatar.Pos.DistanceSquared(target.Pos) > rangeSquared)
                || (target.Data.DB.PosTypeMask() & posMask) == 0);
        }

        /// <summary>
        /// Random: 用场景随机数打乱; Aggro: 按仇恨值排序(HightToLow 高者在前), 仇恨相同近者在前
        /// </summary>
        public static void BattleTargetSort(BattleAvatar avatar, List<BattleAvatar> targets, BattleRoleDef.eTargetSelectType selectType, BattleRoleDef.eSortType sortType)
        {
            if (selectType == BattleRoleDef.eTargetSelectType.Random)
            {
                // Fisher–Yates shuffle driven by the scene's random source.
                for (int i = targets.Count - 1; i > 0; i--)
                {
                    int j = avatar.Scene.Random.NextInt(0, i + 1);
                    var t = targets[i];
                    targets[i] = targets[j];
                    targets[j] = t;
                }
                return;
            }

            int sign = sortType == BattleRoleDef.eSortType.HightToLow ? -1 : 1;
            // Negating the hate value turns the ascending sort into descending for HightToLow.
            // Ties fall back to nearer first.
            var sorted = targets.OrderBy(t => sign * t.Data[Prop.Hate]).ThenBy(t => avatar.Pos.DistanceSquared(t.Pos)).ToList();
            targets.Clear();
            // Refilling the same list lets the caller's reference see the new order.
            targets.AddRange(sorted);
        }

        /// <summary>
        /// God 属性按位记录无敌类型
        /// </summary>
        public static bool checkGod(double god, BattleRoleDef.eRoleGodType type)
        {
            // The cast drops any fractional part before the bits are tested.
            return ((long)god & (long)type) != 0;
        }

        /// <summary>
        /// a 与 b 的距离是否在范围内: ellipse 为 false 时范围是半宽 range.x 半高 range.y 的矩形, 为 true 时是该椭圆
        /// </summary>
        public static bool checkDisAtk(ref Vector2f a, ref Vector2f b, ref Vector2f range, bool ellipse)
        {
            // Example: dx 3, dy 4 with range (5,5) passes both tests; the ellipse gives 0.36 +
            // 0.64 = 1, and the boundary counts as inside.
            double dx = Math.Abs(a.x - b.x), dy = Math.Abs(a.y - b.y);
            if (ellipse)
            {
                return (dx / range.x) * (dx / range.x) + (dy / range.y) * (dy / range.y) <= 1;
            }
            return dx <= range.x && dy <= range.y;
        }

        /// <summary>
        /// 技能原点: 仇恨目标, 施法者自身(朝敌方向), 或站位筛选后的友方/敌方包围盒中心; 没有目标时 x 为 NaN
        /// </summary>
        public static Vector2f GetCenter(uint posLimit, uint skillPosMask, BattleRoleDef.eNonDirectivityFaceType skillPos, BattleAvatar caster)
        {
            var role = (BattleRole)caster;
            var none = new Vector2f(double.NaN, double.NaN);
            // Aggro and EnemyDirection return before any position filtering.
            switch (skillPos)
            {
                case BattleRoleDef.eNonDirectivityFaceType.Aggro:
                    return role.Aggro.Target != null ? role.Aggro.Target.Pos : none;
                case BattleRoleDef.eNonDirectivityFaceType.EnemyDirection:
                    return caster.Pos;
            }

            // Only AlliesCenter gathers allies; every other face type gathers enemies.
            var targets = role.GetInteractiveAvatars(skillPos == BattleRoleDef.eNonDirectivityFaceType.AlliesCenter
                ? BattleRoleDef.eRoleRelationType.Allies : BattleRoleDef.eRoleRelationType.Enemy);
            // A range of 0 disables the distance limit, so only position filtering applies.
            BattleTargetFilter(caster, targets, 0, posLimit, skillPosMask);
            if (targets.Count == 0)
            {
                return none;
            }

            var bound = new AABB2f().Reset();
            foreach (var target in targets)
            {
                bound.AddPoint(target.Pos);
            }
            // The box center is the midpoint of the extreme positions, not the average of all
            // targets.
            return bound.Center;
        }
    }
}

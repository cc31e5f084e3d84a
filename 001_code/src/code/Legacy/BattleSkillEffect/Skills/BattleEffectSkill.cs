/*
 * Picks targets and gives each one its configured effects and bullets. Cast fills a shared cache
 * with avatars of RelationType and filters them by squared range, position limit and the caster's
 * position mask. The subclass TargetCheck then narrows or reorders the list. Up to MaxCapture
 * targets are considered, and each that passes an EffectProbability roll gets the effects and
 * bullets, staggered by EffectInterval per target. The cache is cleared at the end, so it is empty
 * between casts.
 */
#pragma warning disable 168

using System;
using System.Collections.Generic;

namespace BattleSystem
{
    /// <summary>
    /// <para>技能产生的战斗效果 </para>
    /// <para>不能改变配置 </para>
    /// </summary>
    public abstract class BattleEffectSkill:ConfigurableSkill
    {
        /// <summary>
        /// 攻击范围
        /// </summary>
        public double AttackRange
        {
            get
            {
                // Only the square is stored. Setting 3 stores 9 and reads back 3, and a negative
                // value reads back positive.
                return Math.Sqrt(attackRangeSquared);
            }
            set
            {
                attackRangeSquared = value * value;
            }
        }
        protected double attackRangeSquared = 0;


        /// <summary>
        /// 战斗效果表
        /// </summary>
        public List<BattleEffectConfig> SkillEffects = new List<BattleEffectConfig>();

        /// <summary>
        /// 子弹列表
        /// </summary>
        public List<BulletConfig> Bullets = new List<BulletConfig>();  

        /// <summary>
        /// 效果作用间隔
        /// </summary>
        public double EffectInterval = 0;

        /// <summary>
        /// 效果作用概率,0-1
        /// </summary>
        public double EffectProbability = 1;

        /// <summary>
        /// 战斗效果作用目标关系
        /// </summary>
        public BattleRoleDef.eRoleRelationType RelationType = BattleRoleDef.eRoleRelationType.Enemy;

        /// <summary>
        /// 最大作用目标数量
        /// </summary>
        public uint MaxCapture = 0;

        public uint TargetPosLimit = 0xffffffff;

        public uint IgnoreType = 0;

        public void AddSkillEffects(params BattleEffectConfig[] config)
        {
            this.SkillEffects.AddRange(config);
        }

        public void AddSkillBullets(params BulletConfig[] config)
        {
            this.Bullets.AddRange(config);
        }

        #region  Implemenation

        /// <summary>
        /// Reused by Cast and HideOther. It is filled and cleared within one Cast.
        /// </summary>
        private List<BattleAvatar> cache = new List<BattleAvatar>();

        protected BattleEffectSkill(uint level, uint passiveLevel, uint extraLv, ISkillData config)
            : base(level, passiveLevel, extraLv, config)
        {
            
        }

        public override void Cast(BattleAvatar caster, ConfigurableBehavior skillDB)
        {
            // 刷新攻击距离限制
            base.Cast(caster, skillDB);
            (caster as BattleRole).GetInteractiveAvatars(RelationType, cache, IgnoreType, true, 1);
            // The caster must be a BattleRole. Its SkillPosMask is indexed by RelationType.
            BattleUtils.BattleTargetFilter(caster, cache, attackRangeSquared, TargetPosLimit, (caster as BattleRole).SkillPosMask[(int)RelationType]);
            TargetCheck(caster, cache);
            if (HideOtherRole)
            {
                HideOther(caster);
            }
            uint i = 0;
            foreach (var target in cache)
            {
                // A MaxCapture of 0 means no limit. The count includes targets that later fail the
                // probability roll.
                if (MaxCapture != 0 && i >= MaxCapture)
                {
                    break;
                }
                ++i;
                // NextDouble is below 1, so a probability of 1 always passes and 0 never does.
                if (caster.Scene.Random.NextDouble() < EffectProbability)
                {
                    caster.Scene.Log("TARGET", caster.Data.Uid, GetType().Name, target.Data.Uid, Math.Round(caster.Pos.Distance(target.Pos), 2));
                    // i is already incremented here, so the first delay is one full interval.
                    // Example: an interval of 0.2 gives delays of 0.2, 0.4 and 0.6.
                    if (EffectInterval != 0.0)
                    {
                        DelayEffect eff = new DelayEffect(0, Level, PassiveLevel, ExtraEffectLevel, null, skillDB);
                        eff.Init(caster);
                        eff.Effects.AddRange(SkillEffects);
                        eff.DelayTime = new ConstantLevelVar<double>(EffectInterval * i);
                        target.AddEffects(eff);
                    }
                    else
                    {
                        foreach (var cfg in SkillEffects)
                        {
                            // Every target gets its own instance of each effect.
                            BattleEffect entity = (BattleEffect)cfg.CreateInstance(Level, PassiveLevel, ExtraEffectLevel, skillDB);
                            entity.Init(caster);
                            target.AddEffects(entity);
                        }
                    }
                    foreach (var cfg in Bullets)
                    {
                        // Bullets use the same stagger, which is 0 when no interval is set. The
                        // direction is computed when the bullet fires, from positions at that
                        // moment.
                        caster.Scene.DelayFrameRun.AddSeconds(EffectInterval * i, ()=>
                        {
                            Bullet bullet = cfg.CreateInstance(Level, PassiveLevel, ExtraEffectLevel, skillDB) as Bullet;
                            bullet.Init(caster);
                            bullet.HitRelationType = this.RelationType;
                            bullet.IgnoreType = this.IgnoreType;
                            bullet.Dir = (target.Pos - caster.Pos).NormalizeLocal();
                            bullet.MoveDir = bullet.Dir;
                            
                            // Bullets that aim at one avatar, such as homing ones, receive this
                            // target.
                            if (bullet is global::BattleSystem.IDirectivityAble)
                            { 
                                (bullet as global::BattleSystem.IDirectivityAble).DirectivityTarget = target;
                            }
                            caster.Scene.BulletManager.AddDummyRole(bullet);
                        });
                    }
                }
            }
            cache.Clear();
        }

        private void HideOther(BattleAvatar caster)
        {
            // The caster and the first MaxCapture cached targets are marked visible.
            uint i = 0;
            (caster as BattleRole).BeHide = false;
            foreach (var target in cache)
            {
                if (MaxCapture != 0 && i >= MaxCapture)
                {
                    break;
                }
                ++i;
                (target as BattleRole).BeHide = false;
            }

            for(int camp = 0;camp  < caster.Scene.RolesDic.Length;  camp ++ )
            {
                foreach (var role in caster.Scene.RolesDic[camp].Values)
                {
                    // Roles still flagged hidden get a RoleVisible false event for HideTime.
                    if (role.BeHide)
                    {
                        role.DispatchEvent(BattleDef.eEvent.RoleVisible, false, HideTime);
                    }
                    // Afterwards every role, including the caster, is flagged hidden again, ready
                    // for the next call.
                    role.BeHide = true;
                }
            }
        }

        /// <summary>
        /// Subclasses narrow or reorder the list in place before the capture limit is applied.
        /// </summary>
        protected abstract void TargetCheck(BattleAvatar caster, List<BattleAvatar> targets);

        #endregion
    }
}

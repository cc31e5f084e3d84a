/*
 * Keeps one stack of configured effects on the carrier for each nearby role that passes the
 * relation, radius and position-type filters, up to a maximum. Each trigger recounts the
 * qualifying roles, then adds or disperses stacks so the number of stacks follows min(roles,
 * maxCount).
 */
namespace BattleSystem
{
    using System;
    using System.Collections.Generic;

    public class RoleOverlayEffect : ConfigurableEffect
    {
        /// <summary>
        /// Stored squared so range checks can compare squared distances; a value of 0 means there
        /// is no range limit.
        /// </summary>
        protected double radiusSquared;
        public uint PosMask;

        public double Radius
        {
            set
            {
                this.radiusSquared = value * value;
            }
        }

        public LevelVar<int> MaxCount = LevelVar<int>.ZERO;
        public List<BattleEffectConfig> Effects = new List<BattleEffectConfig>();
        public BattleRoleDef.eRoleRelationType RelationType = BattleRoleDef.eRoleRelationType.All;
        protected List<BattleAvatar> roleCache = new List<BattleAvatar>();
        protected List<List<BattleEffect>> addedEffects = new List<List<BattleEffect>>();

        public RoleOverlayEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB) : base(id, level, passiveLevel, extraLv, config, skillDB)
        {
            // Zero interval and duration replace whatever the base constructor set, and cover is
            // turned on.
            this.IntervalL = LevelVar<double>.ZERO;
            this.DurationL = LevelVar<double>.ZERO;
            this.cover = true;
        }

        public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
        {
            base.OnEffectStart(target, data);
            if (this.MaxCount != LevelVar<int>.ZERO)
            {
                this.maxCount = this.MaxCount.Get(this.Level, this.PassiveLevel, this.ExtraEffectLevel, target.Data.FuseSkill);
            }
        }

        private int count = 0;
        /// <summary>
        /// Default cap of 100 stacks, replaced in OnEffectStart only when MaxCount is configured.
        /// count is the number of stacks currently applied.
        /// </summary>
        private int maxCount = 100;

        public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
        {
            (target as BattleRole).GetInteractiveAvatars(this.RelationType, this.roleCache);
            this.targetCheck(ref this.roleCache, target as BattleRole);

            // Grows stacks. With 3 qualifying roles and none applied, three lists are created,
            // each holding one new instance of every config. All instances are added to the
            // carrier, not to the nearby roles.
            for (; count < Math.Min(roleCache.Count, maxCount); count++)
            {
                var list = new List<BattleEffect>();
                addedEffects.Add(list);
                foreach (BattleEffectConfig config in this.Effects)
                {
                    var effect = config.CreateInstance(Level, PassiveLevel, ExtraEffectLevel, this.SkillDB) as BattleEffect;
                    effect.Init(caster);
                    target.AddEffects(effect);
                    list.Add(effect);
                }
            }
            // Shrinks from the newest stack. If only 1 role remains out of 3, the last two lists
            // are marked Disperse and dropped from addedEffects, leaving count at 1.
            for (; count > Math.Min(roleCache.Count, maxCount); addedEffects.RemoveAt(addedEffects.Count - 1), count--)
            {
                foreach (var item in addedEffects[addedEffects.Count - 1])
                {
                    item.Disperse = true;
                }
            }
            // Cleared so the next trigger's query starts from an empty list.
            this.roleCache.Clear();
            return base.OnEffectTrigger(target, data);
        }

        protected void targetCheck(ref List<BattleAvatar> roleCache, BattleRole caster)
        {
            int i;
            // Walks backwards so removals do not shift entries that are still to be checked.
            // Distance is measured from the role passed in, which is the carrier given by
            // OnEffectTrigger.
            for (i = roleCache.Count - 1; i >= 0; i--)
            {
                if ((this.radiusSquared != 0f && caster.Pos.DistanceSquared(roleCache[i].Pos) > this.radiusSquared) || (this.PosMask & roleCache[i].Data.DB.PosTypeMask()) == 0u)
                {
                    roleCache.Remove(roleCache[i]);
                }
            }
        }
    }
}

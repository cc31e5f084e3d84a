/*
 * Applies a list of property changes to a role when the effect starts and reverts them when it
 * ends. Multiplicative entries adjust the data's BuffFactor by (value − 1), and additive entries
 * change the target's NowProps. Hp, Xp and God skip that path and are set directly in special,
 * which also clamps current Hp/Xp after a max changes. God is a bit mask: start ORs bits in and
 * end clears them. Every amount is re-read from the entry's LevelVar at the effect's levels and
 * the caster's FuseSkill.
 */
using System;
using System.Collections.Generic;

namespace BattleSystem
{
    public class BuffEffect : ConfigurableEffect
    {
        public struct Propertys
        {
            public BattleRoleDef.eRoleProp Property;
            public LevelVar<double> PropertyValue;
            /// <summary>
            /// When true, PropertyValue is a multiplier. For example, 1.2 adds 0.2 to BuffFactor
            /// and 0.8 subtracts 0.2.
            /// </summary>
            public bool MultBuff;
            public bool IsSet;
        }

        public List<Propertys> AllPropertys = new List<Propertys>();

        public BuffEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
            : base(id, level, passiveLevel, extraLv, config, skillDB)
        {
            SuperSkillPause = true;
        }

        public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
        {
            base.OnEffectStart(target, data);
            if(AllPropertys.Count == 0)
            {
                return;
            }
            for(int i =0;i < AllPropertys.Count;i ++)
            {
                Propertys p = AllPropertys[i];
                // Hp, Xp and God are set directly by special, so they are kept out of the
                // BuffFactor/NowProps bookkeeping.
                if (p.Property != BattleRoleDef.eRoleProp.Hp && p.Property != BattleRoleDef.eRoleProp.Xp && p.Property != BattleRoleDef.eRoleProp.God)
                {
                    bool isPlus;
                    if (p.MultBuff)
                    {
                        // Adding (value − 1) lets several multiplicative buffs stack additively.
                        // From 1.0, buffs of 1.2 and 1.1 give 1.3, and the end step subtracts the
                        // same 0.2 and 0.1.
                        data.BuffFactor[(int)p.Property] = data.BuffFactor[(int)p.Property] + p.PropertyValue.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill) - 1;
                        // True for a multiplier of at least 1 or an additive amount of at least 0.
                        // It is only passed along with the ResistCrit change event.
                        isPlus = (p.PropertyValue.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill) - 1) >= 0;
                    }
                    else
                    {
                        // The cast to long truncates toward zero (12.7 becomes 12), and the end
                        // step truncates the same way, so start and end use the same amount.
                        target.Data.NowProps[(int)p.Property] += (long)p.PropertyValue.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
                        isPlus = (long)p.PropertyValue.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill) >= 0;
                    }
                    if(p.Property == BattleRoleDef.eRoleProp.ResistCrit)
                    {
                        target.DispatchEvent(BattleDef.eEvent.ResistCritChange, target, isPlus);
                    }
                }
                // Runs for every entry, including the excluded ones, so Hp, Xp and God changes and
                // the max clamps all happen here.
                special(p, data);

                AllPropertys[i] = p;
            }
        }

        public override void OnEffectEnd(BattleAvatar target, BattleRoleData data)
        {
            if(AllPropertys.Count == 0)
            {
                return;
            }
            foreach(Propertys p in AllPropertys)
            {
                // Clears the bits that start set. For example, God 0b0110 with value 0b0010
                // becomes 0b0100.
                if (p.Property == BattleRoleDef.eRoleProp.God)
                {
                    data.Set(BattleRoleDef.eRoleProp.God,
                        data[BattleRoleDef.eRoleProp.God] & ~(int)p.PropertyValue.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill)
                        );
                }
                else
                {
                    
                    // Hp and Xp entries get no handling at end, so instant changes to them remain
                    // after the effect.
                    if (p.Property != BattleRoleDef.eRoleProp.Hp && p.Property != BattleRoleDef.eRoleProp.Xp)
                    {
                        if (p.MultBuff)
                        {
                            data.BuffFactor[(int)p.Property] -= p.PropertyValue.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill) - 1;
                        }
                        else
                        {
                            target.Data.NowProps[(int)p.Property] -= (long)p.PropertyValue.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
                        }
                        // After a MaxHp or MaxXp decrease is undone, current Hp/Xp is clamped
                        // again to the new maximum.
                        special(p, data);
                    }
                }
            }
        }

        /// <summary>
        /// Handles the properties that need more than bookkeeping. For a MaxHp or MaxXp entry it
        /// clamps the current value down to the maximum. For an Hp or Xp entry it multiplies or
        /// adds, then clamps. For a God entry it ORs bits in. Example: Hp 800, MaxHp 1000 and a
        /// multiplicative 1.5 give 1200, which is clamped to 1000.
        /// </summary>
        void special(Propertys prop, BattleRoleData data)
        {
            if (prop.Property == BattleRoleDef.eRoleProp.MaxHp)
            {
                // Lowering the maximum pulls the current value down: Hp 900 with MaxHp cut to 700
                // becomes 700. Raising the maximum leaves Hp unchanged.
                data.Set(BattleRoleDef.eRoleProp.Hp, Math.Min(data[BattleRoleDef.eRoleProp.Hp], data[prop.Property]));
            }
            if (prop.Property == BattleRoleDef.eRoleProp.MaxXp)
            {
                data.Set(BattleRoleDef.eRoleProp.Xp, Math.Min(data[BattleRoleDef.eRoleProp.Xp], data[prop.Property]));
            }
            if (prop.Property == BattleRoleDef.eRoleProp.Hp)
            {
                data.Set(BattleRoleDef.eRoleProp.Hp,
                    prop.MultBuff ?
                    (long)(data[BattleRoleDef.eRoleProp.Hp] * prop.PropertyValue.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill)) : (long)(data[BattleRoleDef.eRoleProp.Hp] + prop.PropertyValue.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill))
                );
                data.Set(BattleRoleDef.eRoleProp.Hp, Math.Min(data[BattleRoleDef.eRoleProp.MaxHp], data[prop.Property]));
            }
            if (prop.Property == BattleRoleDef.eRoleProp.Xp)
            {
                // Xp is truncated to int while Hp uses long.
                data.Set(BattleRoleDef.eRoleProp.Xp,
                    prop.MultBuff ?
                    (int)(data[BattleRoleDef.eRoleProp.Xp] * prop.PropertyValue.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill)) : (int)(data[BattleRoleDef.eRoleProp.Xp] + prop.PropertyValue.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill))
                );
                data.Set(BattleRoleDef.eRoleProp.Xp, Math.Min(data[BattleRoleDef.eRoleProp.MaxXp], data[prop.Property]));
            }
            if (prop.Property == BattleRoleDef.eRoleProp.God)
            {
                data.Set(BattleRoleDef.eRoleProp.God,
                    data[BattleRoleDef.eRoleProp.God] | (int)prop.PropertyValue.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill)
                );
            }
        }
    }
}

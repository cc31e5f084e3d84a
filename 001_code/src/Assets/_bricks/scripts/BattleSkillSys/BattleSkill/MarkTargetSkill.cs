/*
 * Reorders candidate targets so that those carrying the EffectMask mark come first, by overriding
 * the targeting hook of TargetSkill.
 */
using System;
using System.Collections.Generic;

namespace BattleSystem
{
    /// <summary>
    /// 有标记目标选择
    /// </summary>
    public class MarkTargetSkill : TargetSkill
    {
        public uint EffectMask = 0;

        public MarkTargetSkill(uint level, uint passiveLevel,uint extraLv, ISkillData config)
            : base(level, passiveLevel,extraLv,config)
        {
        }


        protected override void TargetCheck(BattleAvatar caster, List<BattleAvatar> targets)
        {
            // 带有对应标志的目标
            targets.BubbleSort((target1,target2)=> {
                bool isHave1 = (target1 as BattleRole).CheckEffectMark(EffectMask);
                bool isHave2 = (target2 as BattleRole).CheckEffectMark(EffectMask);
                // A marked target maps to 0 and an unmarked one to 1. The sign is -1 when only
                // target1 is marked, 1 when only target2 is, and 0 when both are the same.
                return Math.Sign((isHave1?0:1) - (isHave2 ? 0 : 1));
            });    
        }
    }
}

/*
 * Skill that leaves the choice of targets to BattleUtils.BattleTargetSort, driven by the
 * configured TargetSelectType and SortType.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    /// <summary>
    /// 目标技能, 获取某个类型的单位
    /// </summary>
    public class TargetSkill : BattleEffectSkill
    {
        public BattleRoleDef.eTargetSelectType TargetSelectType;
        public BattleRoleDef.eSortType SortType;
        public TargetSkill(uint level, uint passiveLevel,uint extraLv, ISkillData config)
            : base(level, passiveLevel,extraLv, config)
        {
        }

        protected override void TargetCheck(BattleAvatar caster, List<BattleAvatar> targets)
        {
            // Any narrowing or reordering has to come from this call, because the method does
            // nothing else with the list.
            BattleUtils.BattleTargetSort(caster, targets, TargetSelectType, SortType);
        }
    }
}

/*
 * Holds a target-selection type, a sort rule and an added attack range, and applies them to each
 * TargetSkill. Init sets the two enums outright but merges the range, so only the range depends on
 * earlier calls.
 */
using System.Xml.Serialization;


namespace BattleSystem
{
    /// <summary>
    /// 以目标为中心的抱团技能数据。
    /// </summary>
    public class TargetSkillData : BattleEffectSkillData
    {
        /// <summary>
        /// 红蓝排序。
        /// </summary>
        private BattleRoleDef.eTargetSelectType targetSelectType = BattleRoleDef.eTargetSelectType.Aggro;

        public BattleRoleDef.eTargetSelectType TargetSelectType
        {
            get { return targetSelectType; }
        }

        /// <summary>
        /// 随机排序的规则。
        /// </summary>
        private BattleRoleDef.eSortType sortType = BattleRoleDef.eSortType.HightToLow;

        public BattleRoleDef.eSortType SortType
        {
            get { return sortType; }
        }

        /// <summary>
        /// 初始化数据。
        /// </summary>
        /// <param name="targetSelectType">红蓝排序。</param>
        /// <param name="sortType">随机排序的规则。</param>
        public void Init(BattleRoleDef.eTargetSelectType targetSelectType, BattleRoleDef.eSortType sortType, LevelVar<double> attackRange)
        {
            this.targetSelectType = targetSelectType;
            this.sortType = sortType;
            // Combined through Add with the inherited range, as MarkTargetSkillData does.
            this.attackRange = this.attackRange.Add(attackRange);
        }

        public override IBattleSkill GetInstance(uint level, uint passiveLevel, uint extraLv)
        {
            TargetSkill skill = new TargetSkill(level, passiveLevel, extraLv, this);
            skill.TargetSelectType = targetSelectType;
            // Both enums are copied before the base Init, which receives the three levels.
            skill.SortType = sortType;
            Init(skill, level, passiveLevel, extraLv);
            return skill;
        }
    }
}

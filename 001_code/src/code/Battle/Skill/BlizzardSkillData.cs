/*
 * Stores a position limit and a placement type for the blizzard skill and copies both onto each
 * BlizzardSkill built by GetInstance. Init must run before GetInstance for non-default values to
 * reach new skills; otherwise the defaults shown below are used.
 */
using System.Xml.Serialization;

namespace BattleSystem
{
    /// <summary>
    /// 暴风雪技能的数据。
    /// </summary>
    public class BlizzardSkillData : BulletSkillData
    {
        /// <summary>
        /// 站位限定。
        /// </summary>
        private uint targetPosLimit = uint.MaxValue;

        public uint TargetPosLimit
        {
            get { return targetPosLimit; }
        }

        /// <summary>
        /// 技能位置。
        /// </summary>
        private BattleRoleDef.eNonDirectivityFaceType skillPos = BattleRoleDef.eNonDirectivityFaceType.EnemyCenter;

        public BattleRoleDef.eNonDirectivityFaceType SkillPos
        {
            get { return skillPos; }
        }

        /// <summary>
        /// 初始化暴风雪技能的数据。
        /// </summary>
        /// <param name="targetPosLimit">站位限定。</param>
        /// <param name="skillPos">技能位置。</param>
        public void Init(uint targetPosLimit, BattleRoleDef.eNonDirectivityFaceType skillPos)
        {
            this.targetPosLimit = targetPosLimit;
            this.skillPos = skillPos;
        }

        public override IBattleSkill GetInstance(uint level, uint passiveLevel, uint extraLv)
        {
            BlizzardSkill skill = new BlizzardSkill(level, passiveLevel, extraLv, this);
            // The bullet base Init used here takes only the passive and extra levels, not the main
            // level.
            Init(skill, passiveLevel, extraLv);
            skill.TargetPosLimit = TargetPosLimit;
            // Both values are plain value copies, so a later Init call does not change skills
            // already created.
            skill.SkillPos = SkillPos;
            return skill;
        }
    }
}

/*
 * Describes a summon skill as rounds of unit entries plus a cap on the total number of summons.
 * GetInstance hands the whole object to a new SummonSkill without copying or resolving any of its
 * values.
 */
using System.Xml.Serialization;

namespace BattleSystem
{
    /// <summary>
    /// 召唤技能。
    /// </summary>
    public class SummonSkillData : ISkillData
    {
        /// <summary>
        /// 每次召唤的内容。id包含ModelConfig，用于创建连同模型一起创建。Count为召唤数量。
        /// </summary>
        public struct SummonedUnitData
        {
            public uint Id;
            /// <summary>
            /// Count, MasterHpRateDeath and Odds are level-scaled and still unresolved here.
            /// </summary>
            public LevelVar<int> Count;
            public LevelVar<double> MasterHpRateDeath;
            public LevelVar<double> Odds;
            public Vector2f PosOffset;
            public BattleEffectConfig effect;
        }
        /// <summary>
        /// 召唤的次数*召唤种类。如A1,B2这样的形式召唤。
        /// </summary>
        public SummonedUnitData[][] Summons;
        /// <summary>
        /// 允许存在的最大数量，含所有种类召唤物。
        /// </summary>
        public LevelVar<int> MaxCount = LevelVar<int>.ZERO;
        /// <summary>
        /// 继承者的属性有效。
        /// </summary>
        public bool IsMasterProp = true;

        /// <summary>
        /// 获取技能实例。
        /// </summary>
        /// <param name="level">技能当前等级。</param>
        /// <param name="passiveLevel">技能当前被动等级。</param>
        /// <returns>技能实例。</returns>
        public IBattleSkill GetInstance(uint level, uint passiveLevel, uint extraLv)
        {
            // Unlike the other skill data classes, no Init call or field copy happens here.
            SummonSkill skill = new SummonSkill(level, passiveLevel, extraLv, this);
            return skill;
        }
    }
}

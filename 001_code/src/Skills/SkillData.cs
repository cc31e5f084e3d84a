/*
 * Holds parsed, level-dependent template data for skills and stamps it onto skill instances.
 * BattleEffectSkillData keeps the shared targeting and timing settings plus effect and bullet
 * lists. InitShareProps sets these settings, so it should run before GetInstance is called. A
 * subclass's GetInstance builds the skill, and Init then copies the lists and resolves each level
 * variable for the requested levels. BulletSkillData stands apart and carries only bullets and a
 * target relation.
 */
using System.Collections.Generic;
namespace BattleSystem
{
    public abstract class BattleEffectSkillData : ISkillData
    {
        protected List<BattleEffectConfig> skillEffects = new List<BattleEffectConfig>();
        protected List<BulletConfig> bullets = new List<BulletConfig>();
        /// <summary>
        /// Defaults before InitShareProps are: interval 0, probability 1, range 6, capture 0,
        /// enemies as targets, no ignore bits, and no position limit (uint.MaxValue).
        /// </summary>
        protected LevelVar<double> effectInterval = new ConstantLevelVar<double>(0);
        protected LevelVar<double> effectProbability = new ConstantLevelVar<double>(1);
        protected LevelVar<double> attackRange = new ConstantLevelVar<double>(6);
        protected BattleRoleDef.eRoleRelationType relationType = BattleRoleDef.eRoleRelationType.Enemy;
        protected LevelVar<uint> maxCapture = new ConstantLevelVar<uint>(0);
        protected uint ignoreType = 0;
        protected uint targetPosLimit = uint.MaxValue;


        private bool refreshPosMask;
        public bool HideOtherRole = false;
        public double HideTime = 0;
        public bool RefreshPosMask { get => refreshPosMask; set => refreshPosMask = value; }

        protected BattleEffectSkillData() { }
        public abstract IBattleSkill GetInstance(uint level, uint passiveLevel, uint extraLv);
        public uint IgnoreType { get { return ignoreType; } }
        public List<BattleEffectConfig> SkillEffects { get { return skillEffects; } }
        public List<BulletConfig> Bullets { get { return bullets; } }
        public LevelVar<double> EffectInterval { get { return effectInterval; } }
        public LevelVar<double> EffectProbability { get { return effectProbability; } }
        public LevelVar<double> AttackRange { get { return attackRange; } }
        public BattleRoleDef.eRoleRelationType RelationType { get { return relationType; } }
        public LevelVar<uint> MaxCapture { get { return maxCapture; } }
        public uint TargetPosLimit { get { return targetPosLimit; } }
        /// <summary>
        /// 初始化公共数据
        /// </summary>
        /// <param name="effectProbability">概率</param>
        /// <param name="attackRange">攻击范围</param>
        /// <param name="relationType">对象类型</param>
        /// <param name="effectInterval">效果间隔</param>
        public void InitShareProps(LevelVar<double> attackRange, BattleRoleDef.eRoleRelationType relationType
                                        , LevelVar<double> effectProbability, LevelVar<uint> maxCapture
            , uint targetPosLimit, LevelVar<double> effectInterval, uint ignoreTypes)
        {
            // The level-variable settings are merged into the current values through Add instead
            // of replacing them. relationType, targetPosLimit and ignoreType are simply
            // overwritten. A second call therefore merges the level variables again on top of the
            // first.
            this.attackRange = this.attackRange.Add(attackRange);
            this.relationType = relationType;
            this.effectProbability = this.effectProbability.Add(effectProbability);
            this.maxCapture = this.maxCapture.Add(maxCapture);
            this.targetPosLimit = targetPosLimit;
            this.effectInterval = this.effectInterval.Add(effectInterval);
            this.ignoreType = ignoreTypes;
        }
        protected void Init(BattleEffectSkill skill, uint level, uint passiveLevel, uint extraLv)
        {
            // Effect and bullet configs are shared by reference with every instance made from this
            // data.
            skill.SkillEffects.AddRange(SkillEffects);
            skill.Bullets.AddRange(Bullets);
            // Level variables are resolved with a null fuse skill, so these values depend only on
            // level, passiveLevel and extraLv.
            skill.EffectInterval = this.EffectInterval.Get(level, passiveLevel, extraLv, null);
            skill.EffectProbability = this.EffectProbability.Get(level, passiveLevel, extraLv, null);
            skill.AttackRange = this.AttackRange.Get(level, passiveLevel, extraLv, null);
            skill.RelationType = this.RelationType;
            skill.IgnoreType = this.IgnoreType;
            skill.MaxCapture = this.MaxCapture.Get(level, passiveLevel, extraLv, null);
            skill.TargetPosLimit = this.TargetPosLimit;

        }
    }
    public class AggroSkillData : BattleEffectSkillData
    {
        public override IBattleSkill GetInstance(uint level, uint passiveLevel, uint extraLv)
        {
            // The skill receives this data in its constructor, but the shared settings are copied
            // onto it by Init only after construction.
            AggroSkill skill = new AggroSkill(level, passiveLevel, extraLv, this);
            Init(skill, level, passiveLevel, extraLv);
            return skill;
        }
    }
    public class BulletSkillData : ISkillData
    {
        private List<BulletConfig> bullets = new List<BulletConfig>();
        public List<BulletConfig> Bullets { get { return bullets; } }
        private BattleRoleDef.eRoleRelationType targetType = BattleRoleDef.eRoleRelationType.Enemy;
        public BattleRoleDef.eRoleRelationType TargetType { get { return targetType; } }
        public virtual IBattleSkill GetInstance(uint level, uint passiveLevel, uint extraLv)
        {
            BulletSkill skill = new BulletSkill(level, passiveLevel, extraLv, this);
            // Only the bullet list and the target type are copied onto the skill.
            Init(skill, passiveLevel, extraLv);
            return skill;
        }
        protected void Init(BulletSkill skill, uint passiveLevel, uint extraLv)
        {
            skill.Bullets.AddRange(Bullets);
            skill.targetType = TargetType;
        }
    }
}


/*
 * Temporarily replaces a battle role's behaviors with configured ones while an effect is active.
 * OnEffectStart builds a new behavior for each non-null entry of NewSkills and stores it in the
 * role's slot for attack, extended attack, skill or super skill. OnEffectEnd rebuilds behaviors
 * from the role's own Skills and SkillLevels. The target is cast to BattleRole, so it must be one.
 */
namespace BattleSystem
{
    internal class SwitchSkillEffect : ConfigurableEffect
    {
        /// <summary>
        /// Indexed by slot: 0 attack, 1 extended attack, 2 skill, 3 super skill. A null entry
        /// leaves that slot untouched on start.
        /// </summary>
        public SkillBehaviorConfig[] NewSkills = new SkillBehaviorConfig[4];
        /// <summary>
        /// When true, each replacement uses the role's own level for that slot; when false, it uses
        /// this effect's Level.
        /// </summary>
        public bool UseOriginalLevel = true;
        /// <summary>
        /// Both flags are set true for every instance of this effect.
        /// </summary>
        public SwitchSkillEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB) : base(id, level, passiveLevel, extraLv, config, skillDB)
        {
            this.SuperSkillPause = true;
            this.cover = true;
        }

        public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
        {
            // The base start logic runs before any slot is swapped.
            base.OnEffectStart(target, data);

            uint skillLv;
            // The effect level is always this effect's Level, whatever UseOriginalLevel says.
            uint effectLv = this.Level;
            if (NewSkills[0] != null)
            {
                // Example: with SkillLevels[0] = 5, Level = 3 and UseOriginalLevel true, the new
                // attack is built at skill level 5 and effect level 3.
                skillLv = UseOriginalLevel ? target.Data.SkillLevels[0] : this.Level;
                ((BattleRole)target).BattleBehaviors[BattleRole.eBehaviorType.Attack] = NewSkills[0].CreateInstance(skillLv, effectLv, ExtraEffectLevel, SkillDB) as BattleBehavior;
            }
            if (NewSkills[1] != null)
            {
                skillLv = UseOriginalLevel ? target.Data.SkillLevels[1] : this.Level;
                ((BattleRole)target).BattleBehaviors[BattleRole.eBehaviorType.AttackEx] = NewSkills[1].CreateInstance(skillLv, effectLv, ExtraEffectLevel, SkillDB) as BattleBehavior;
            }
            if (NewSkills[2] != null)
            {
                skillLv = UseOriginalLevel ? target.Data.SkillLevels[2] : this.Level;
                ((BattleRole)target).BattleBehaviors[BattleRole.eBehaviorType.Skill] = NewSkills[2].CreateInstance(skillLv, effectLv, ExtraEffectLevel, SkillDB) as BattleBehavior;
            }
            if (NewSkills[3] != null)
            {
                skillLv = UseOriginalLevel ? target.Data.SkillLevels[3] : this.Level;
                ((BattleRole)target).BattleBehaviors[BattleRole.eBehaviorType.SuperSkill] = NewSkills[3].CreateInstance(skillLv, effectLv, ExtraEffectLevel, SkillDB) as BattleBehavior;
            }
        }

        public override void OnEffectEnd(BattleAvatar target, BattleRoleData data)
        {
            // The base end logic runs before behaviors are rebuilt.
            base.OnEffectEnd(target, data);
            uint skillLv;
            if (NewSkills[0] != null)
            {
                // Restored behaviors are rebuilt from the role's own skill data at its own level,
                // with effect and extra levels of 0.
                skillLv = target.Data.SkillLevels[0];
                ((BattleRole)target).BattleBehaviors[BattleRole.eBehaviorType.Attack] = target.Data.Skills[0].CreateInstance(skillLv, 0, 0, SkillDB) as BattleBehavior;
                if (target.Data.Skills[1] != null)
                {
                    skillLv = target.Data.SkillLevels[1];
                    (target as BattleRole).BattleBehaviors[BattleRole.eBehaviorType.AttackEx] = target.Data.Skills[1].CreateInstance(skillLv, 0, 0, SkillDB) as BattleBehavior;
                }
                else
                {
                    (target as BattleRole).BattleBehaviors[BattleRole.eBehaviorType.AttackEx] = null;
                }
            }
            // Which slots are rebuilt is decided by NewSkills at end time, so changing NewSkills
            // between start and end changes what is restored.
            if (NewSkills[2] != null)
            {
                skillLv = target.Data.SkillLevels[2];
                (target as BattleRole).BattleBehaviors[BattleRole.eBehaviorType.Skill] = target.Data.Skills[2].CreateInstance(skillLv, 0, 0, SkillDB) as BattleBehavior;
            }
            if (NewSkills[3] != null)
            {
                skillLv = target.Data.SkillLevels[3];
                (target as BattleRole).BattleBehaviors[BattleRole.eBehaviorType.SuperSkill] = target.Data.Skills[3].CreateInstance(skillLv, 0, 0, SkillDB) as BattleBehavior;
            }
        }
    }
}

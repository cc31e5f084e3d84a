/*
 * Builds a battle effect whose numbers come from a config and from three levels fixed at
 * construction: the skill level, the passive level and the extra-effect level. Each level-based
 * value is resolved from those three levels together with the caster's FuseSkill. When the effect
 * starts on a target, OnEffectStart first resolves Duration and Interval, then AddDuration scales
 * Duration by the factor for the target's unit type, then TimeScale may scale it again. Each
 * multiplier therefore acts on the result of the step before it. Subclasses call
 * base.OnEffectStart before their own setup so these values are already resolved.
 */
namespace BattleSystem
{
	public class ConfigurableEffect : BattleEffect
	{
		public ConfigurableBehavior SkillDB { get; private set; }
        
		public BattleEffectConfig Config
		{
			get { return _config; }
		}

		public uint Level
		{
			get { return _level; }
		}

		public uint PassiveLevel
		{
			get { return _passiveLevel; }
		}
		
		public uint ExtraEffectLevel
		{
			get { return _extraEffectLevel; }
		}

		private readonly uint _level;

		private uint _passiveLevel;
		
		private uint _extraEffectLevel;

		private readonly BattleEffectConfig _config;

		public ConfigurableEffect(uint id, uint level, uint passiveLevel, uint extraLevel, BattleEffectConfig config, ConfigurableBehavior skillDB)
			: base(id)
		{
			_level = level;
			_config = config;
			_passiveLevel = passiveLevel;
			_extraEffectLevel = extraLevel;
			SkillDB = skillDB;
		}

		public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
		{
			// Duration is replaced only when the level-based duration differs from
			// LevelVar<double>.ZERO; otherwise the value already on the effect is kept, and
			// Interval follows the same rule.
			if (DurationL != LevelVar<double>.ZERO)
			{
				Duration = DurationL.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
			}

			if (IntervalL != LevelVar<double>.ZERO)
			{
				Interval = IntervalL.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
			}
			    
			AddDuration(target.Data.DB.RoleUnitType);
			    
			TimeScale(target);
		}

		private void AddDuration(BattleRoleDef.eRoleUnitType type)
		{
			// Scaling is skipped for zero or negative durations and when the config has no
			// factors. The unit type picks a factor by index, from HeroRole at 0 to RangedBuilding
			// at 5, and a factor that resolves to 0 counts as 1. For example, a Duration of 4 with
			// an Enemy factor of 1.5 becomes 6, and with an Enemy factor of 0 it stays 4. Unit
			// types outside these six leave Duration unchanged.
			if (Duration > 0 && Config!=null && Config.DurationFactor.Count>0)
			{				
                switch (type)
                {
                    case BattleRoleDef.eRoleUnitType.HeroRole: 
                        Duration *= Config.DurationFactor[0].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill) == 0 ? 1 : Config.DurationFactor[0].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
                        break;
                    case BattleRoleDef.eRoleUnitType.Enemy:
                        Duration *= Config.DurationFactor[1].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill) == 0 ? 1 : Config.DurationFactor[1].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
                        break;
                    case BattleRoleDef.eRoleUnitType.BOSS:
                        Duration *= Config.DurationFactor[2].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill) == 0 ? 1 : Config.DurationFactor[2].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
                        break;
                    case BattleRoleDef.eRoleUnitType.Building:
                        Duration *= Config.DurationFactor[3].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill) == 0 ? 1 : Config.DurationFactor[3].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
                        break;
                    case BattleRoleDef.eRoleUnitType.Summonm:
                        Duration *= Config.DurationFactor[4].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill) == 0 ? 1 : Config.DurationFactor[4].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
                        break;
                    case BattleRoleDef.eRoleUnitType.RangedBuilding:
                        Duration *= Config.DurationFactor[5].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill) == 0 ? 1 : Config.DurationFactor[5].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
                        break;
                }
			}
		}

		private void TimeScale(BattleAvatar target)
		{
			// Only effects flagged TimeControl multiply their already scaled Duration by a special
			// property value read from the target.
			if (TimeControl)
			{
				Duration *= target.Data.GetSpecialProps(5, true);
			}
		}
	}
}

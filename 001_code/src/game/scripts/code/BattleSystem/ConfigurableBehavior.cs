/*
 * Skill-driven battle behavior that keeps the skill level, passive level, extra-effect level and
 * config given at construction, then uses the three levels plus the avatar's fuse skill to fill in
 * its duration when it starts.
 */
namespace BattleSystem {
    public class ConfigurableBehavior:BattleBehavior {
        private readonly uint _level;
        private readonly uint _passiveLevel;
        private readonly uint _extraEffectLevel;
        private readonly SkillBehaviorConfig _config;
        public SkillBehaviorConfig Config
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

        public ConfigurableBehavior(uint id, uint level, uint passiveLevel, uint extraEffectLevel,SkillBehaviorConfig config): base(id) {
            _level = level;
            _config = config;
            _passiveLevel = passiveLevel;
            _extraEffectLevel = extraEffectLevel;
        }

        public override void OnBehaviorStart(BattleAvatar avatar)
        {
            base.OnBehaviorStart(avatar);
            // Runs after the base start; a nonzero Duration already set is kept, and only zero is
            // replaced by the DurationL lookup.
            Duration = Duration == 0 ? DurationL.Get(Level, PassiveLevel, ExtraEffectLevel, avatar.Data.FuseSkill) : Duration;
        }
    }
}

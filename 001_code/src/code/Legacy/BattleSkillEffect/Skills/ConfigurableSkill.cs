/*
 * Base for skills built from an ISkillData. It stores the config and three fixed levels. It copies
 * position-mask, hide and ignore settings only when the config is a BattleEffectSkillData;
 * otherwise those keep their defaults and IgnoreType is 0. The single-argument Cast passes a null
 * behaviour to the virtual Cast, which refreshes the caster's SkillPosMask from the scene when
 * RefreshPosMask is set. Overrides such as BulletSkill's call base.Cast first to keep that
 * refresh.
 */
namespace BattleSystem
{
    public abstract class ConfigurableSkill : IBattleSkill
    {
        public bool RefreshPosMask { get; private set; }

        public bool HideOtherRole { get; private set; }

        public double HideTime { get; private set; }

        /// <summary>
        /// BulletSkill copies this onto every bullet it creates.
        /// </summary>
        public uint IgnoreType { get; private set; }

        private readonly uint _level;

        public uint Level
        {
            get
            {
                return _level;
            }
        }

        private readonly ISkillData _config;

        private readonly uint _passiveLevel;

        public uint PassiveLevel
        {
            get
            {
                return _passiveLevel;
            }
        }

        private readonly uint _extraLevel;

        public uint ExtraEffectLevel
        {
            get
            {
                return _extraLevel;
            }
        }

        public ISkillData Config
        {
            get
            {
                return _config;
            }
        }

        protected ConfigurableSkill(uint level, uint passiveLevel, uint extraLv, ISkillData config)
        {
            _level = level;
            _config = config;
            _passiveLevel = passiveLevel;
            _extraLevel = extraLv;
            if (config is BattleEffectSkillData)
            {
                RefreshPosMask = (config as BattleEffectSkillData).RefreshPosMask;
                HideOtherRole = (config as BattleEffectSkillData).HideOtherRole;
                HideTime = (config as BattleEffectSkillData).HideTime;
                IgnoreType = (config as BattleEffectSkillData).IgnoreType;
            }
            else
            {
                IgnoreType = 0;
            }
        }

        public virtual void Cast(BattleAvatar caster, ConfigurableBehavior skillDB)
        {
            // The caster is cast to BattleRole here, so this path expects a role.
            if (RefreshPosMask)
                (caster as BattleRole).SkillPosMask = (caster as BattleRole).GetScenePosMask();
        }

        public void Cast(BattleAvatar caster)
        {
            // Overrides receive a null skillDB; BulletSkill passes it on to CreateInstance.
            Cast(caster, null);
        }
    }
}

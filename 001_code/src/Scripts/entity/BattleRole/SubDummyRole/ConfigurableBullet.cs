/*
 * Gives bullets a config, three levels and a SkillDB, and casts the bullet's event skills with the
 * bullet itself as caster and that SkillDB. The base Bullet keeps its skills per event in
 * bulletSkills, indexed by eBulletEvent. Hit, trigger and end each run the skills of their own
 * event in list order.
 */
namespace BattleSystem
{
    public abstract class ConfigurableBullet : Bullet
    {
        public BulletConfig Config
        {
            get { return _config; }
        }

        public uint Level
        {
            get { return _level; }
        }

        public ConfigurableBehavior SkillDB { get; protected set; }

        public uint PassiveLevel
        {
            get { return _passiveLevel; }
        }
        
        public uint ExtraEffectLevel
        {
            get { return _extraLevel; }
        }

        private readonly uint _level;
        
        private readonly uint _passiveLevel;

        private readonly uint _extraLevel;

        private readonly BulletConfig _config;

        protected ConfigurableBullet(uint level, uint passiveLevel, uint extraLv, BulletConfig config, ConfigurableBehavior skillDB)
        {
            _level = level;
            _config = config;

            _passiveLevel = passiveLevel;
            _extraLevel = extraLv;
            SkillDB = skillDB;
        }

        protected override void OnBulletHit(BattleAvatar HitTarget)
        {
            // Logs the hit with the bullet's uid, the config ID and the target's uid before any
            // skill runs. Every directable skill is then aimed at the avatar that was hit.
            Scene.Log("BHIT", Data.Uid, Config.ID, HitTarget.Data.Uid);
            foreach (var skill in bulletSkills[(int)Bullet.eBulletEvent.Hit])
            {
                if (skill is IDirectivityAble)
                {
                    (skill as IDirectivityAble).DirectivityTarget = HitTarget;
                }
                
                skill.Cast(this, SkillDB);
            }
        }
        
        protected override void OnBulletTrigger()
        {
            foreach (var skill in bulletSkills[(int)Bullet.eBulletEvent.Trigger])
            {
                // Trigger and end supply no target avatar, so skills that need a directed target
                // are skipped rather than cast without one.
                if (skill is IDirectivityAble)
                {
                    continue;
                }
                
                skill.Cast(this, SkillDB);
            }
        }

        protected override void OnBulletEnd()
        {
            foreach (var skill in bulletSkills[(int)Bullet.eBulletEvent.End])
            {
                // Uses the same filter as the trigger event.
                if (skill is IDirectivityAble)
                {
                    continue;
                }
                
                skill.Cast(this, SkillDB);
            }
        }
    }
}

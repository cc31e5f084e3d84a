/*
 * A bullet that travels straight along MoveDir at Speed while its facing spins at RotationSpeed
 * radians per second. It fires an internal BulletSkill on each Trigger interval. Init registers
 * that skill in the Trigger group. Setting SubBullet makes the given config the skill's only
 * bullet.
 */
using System;

namespace BattleSystem
{
    public class FrozenOrbBullet : ConfigurableBullet
    {
        public BulletConfig SubBullet
        {
            get { return subBullet; }
            set
            {
                subBullet = value;
                // The skill's bullet list is replaced, not appended to, so only the latest
                // SubBullet is used.
                Skill.Bullets.Clear();
                Skill.Bullets.Add(subBullet);
            }
        }

        protected BulletConfig subBullet;

        public LevelVar<double> RotationSpeedL = LevelVar<double>.ZERO;

        public double RotationSpeed;
        
        protected BulletSkill Skill;

        public FrozenOrbBullet(uint level, uint passiveLevel, uint extraLv, BulletConfig config, ConfigurableBehavior skillDB) : base(level, passiveLevel, extraLv, config, skillDB)
        {
            Skill = new BulletSkill(level, passiveLevel, extraLv, null);
        }

        public override void OnDummyRoleStart()
        {
            base.OnDummyRoleStart();
            RotationSpeed = RotationSpeedL.Get(Level, this.PassiveLevel, ExtraEffectLevel, Caster.Data.FuseSkill);
        }

        public override void Init(BattleAvatar caster)
        {
            // Adds the skill to the Trigger group, which Bullet.Update fires every
            // TriggerInterval.
            AddBulletSkills(eBulletEvent.Trigger, Skill);
            base.Init(caster);
        }

        public override bool Update()
        {
            if (TimePassed < 0)
            {
                return true;
            }

            Pos += MoveDir * Speed * BattleDef.SecondsPerFrame;
            // Facing is computed from the total elapsed time, not accumulated per frame.
            // RotationSpeed 3.14 after 0.5 s gives an angle of about 1.57, facing roughly (0,1).
            Dir.Set(Math.Cos(TimePassed * RotationSpeed), Math.Sin(TimePassed * RotationSpeed));
            
            return base.Update();
        }
    }
}

/*
 * Moves a bullet toward one avatar, re-aiming every frame. Update points Dir at the target's
 * current position, steps by Speed times the frame time, and lands exactly on the target once it
 * is within one step. When the bullet ends, its end-event skills receive the same target before
 * they are cast, and then the target is dropped.
 */
namespace BattleSystem
{
    public class TrackBullet:ConfigurableBullet,IDirectivityAble
    {
        #region IDirectivityAble 成员

        protected BattleAvatar directivityTarget;

        public BattleAvatar DirectivityTarget
        {
            get
            {
                return directivityTarget;
            }
            set
            {
                directivityTarget = value;
            }
        }

        #endregion

        public TrackBullet(uint level, uint passiveLevel, uint extraLv, BulletConfig config, ConfigurableBehavior skillDB)
            : base(level, passiveLevel, extraLv, config, skillDB)
        {
        }

        public override bool Update()
        {
            // A negative TimePassed returns true before any aiming or movement happens.
            if (TimePassed < 0)
            {
                return true;
            }
            
            Vector2f toTarget = directivityTarget.Pos - Pos;

            double distance = Pos.Distance(directivityTarget.Pos);
            // When the bullet already sits on the target, toTarget stays a zero vector. Dir keeps
            // its previous value, which also avoids dividing by zero.
            if (distance > 0)
            {
                toTarget /= distance;

                Dir = toTarget;
            }

            bool moving;
            // Example: with Speed 10 and SecondsPerFrame 0.05, a step is 0.5. A distance of 0.3
            // snaps onto the target and stops movement.
            if (distance < Speed * BattleDef.SecondsPerFrame)
            {
                Pos = directivityTarget.Pos;
                moving = false;
            }
            else
            {
                Pos += toTarget * Speed * BattleDef.SecondsPerFrame;
                moving = true;
            }

            // The non-short-circuit & makes base.Update run even on the arrival frame.
            return moving & base.Update();
        }

        protected override void OnBulletEnd()
        {
            //自带一个技能目标子弹抵达的目标
            foreach (var skill in this.bulletSkills[(int)Bullet.eBulletEvent.End])
            {
                // Skills that aim at a single avatar are handed the avatar this bullet was
                // tracking.
                if (skill is IDirectivityAble)
                {
                    (skill as IDirectivityAble).DirectivityTarget = this.directivityTarget;
                }

                skill.Cast(this, base.SkillDB);
            }

            // The target is cleared only after every end skill has been cast with it.
            DirectivityTarget = null;
        }
    }
}

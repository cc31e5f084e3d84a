/*
 * A bullet that chases its directivity target every frame. Unlike the base class, it aims
 * directional Trigger and End skills at that target and casts every skill with its own SkillDB
 * instead of null. Setting DirectivityTarget to an avatar also moves the bullet onto that avatar's
 * position and facing, so it starts on the target. It has no end condition of its own and stays
 * alive as long as Bullet.Update returns true.
 */
namespace BattleSystem
{
    public class FocusBullet : ConfigurableBullet ,IDirectivityAble
    {
        protected BattleAvatar directivityTarget;

        public BattleAvatar DirectivityTarget
        {
            get { return directivityTarget; }
            set 
            { 
                directivityTarget = value;
                if (value != null)
                {
                    // Position and facing are copied from the new target, so the bullet starts on
                    // top of it.
                    Pos = directivityTarget.Pos;
                    Dir = directivityTarget.Dir;
                }
            }
        }

        public FocusBullet(uint level, uint passiveLevel, uint extraLv, BulletConfig config, ConfigurableBehavior skillDB) : base(level, passiveLevel, extraLv, config, skillDB)
        {
            
        }

        public override bool Update()
        {			
            if (TimePassed < 0)
            {
                return true;
            }
			
            Vector2f dir = directivityTarget.Pos - Pos;
            double distance = Pos.Distance(directivityTarget.Pos);
            // On top of the target the distance is 0, so normalizing is skipped and Dir keeps its
            // last value. The snap branch below then keeps the bullet on the target.
            if (distance > 0)
            {
                dir /= distance;
                Dir = dir;
            }

            // Snaps onto the target when it is within one frame's travel; otherwise the bullet
            // steps toward it.
            if (distance < Speed * BattleDef.SecondsPerFrame)
            {
                Pos = directivityTarget.Pos;
            }
            else
            {
                Pos += dir * Speed * BattleDef.SecondsPerFrame;
            }
            
            return base.Update();
        }

        protected override void OnBulletTrigger()
        {
            foreach (var skill in bulletSkills[(int)Bullet.eBulletEvent.Trigger])
            {
                if (skill is IDirectivityAble)
                {
                    (skill as IDirectivityAble).DirectivityTarget = directivityTarget;
                }
				
                skill.Cast(this, SkillDB);
            }
        }

        protected override void OnBulletEnd()
        {
            foreach (var skill in bulletSkills[(int)Bullet.eBulletEvent.End])
            {
                if (skill is IDirectivityAble)
                {
                    (skill as IDirectivityAble).DirectivityTarget = directivityTarget;
                }
				
                skill.Cast(this, SkillDB);
            }
            
            // Cleared only after the End skills have been given the target.
            directivityTarget = null;
        }
    }
}

/*
 * Flies straight to a point ShootDis ahead of the caster along the bullet's facing, then ends.
 * OnDummyRoleStart evaluates ShootDis and HeightL at the bullet's levels and fixes targetPos.
 * Update moves toward that point at Speed each frame. It still runs Bullet.Update, so collisions
 * and triggers happen along the way.
 */
namespace BattleSystem
{
    public class RoveBullet : ConfigurableBullet
    {
        public LevelVar<double> ShootDis = LevelVar<double>.ZERO;

        public LevelVar<double> HeightL = LevelVar<double>.ZERO;

        public double Height = 0;
		
        public Vector2f targetPos;

        private double shootDis = 0;
		
        public RoveBullet(uint level, uint passiveLevel, uint extraLv, BulletConfig config, ConfigurableBehavior skillDB) : base(level, passiveLevel, extraLv, config, skillDB)
        {
			
        }

        public override bool Update()
        {
            if (TimePassed < 0)
            {
                return true;
            }
            bool stillFlying;
            Vector2f dir = targetPos - Pos;
            double distance = Pos.Distance(targetPos);
            dir /= distance;
            Dir = dir;

            // Within one frame's travel the bullet lands exactly on the target point and reports
            // it is done flying.
            if (distance < Speed * BattleDef.SecondsPerFrame)
            {
                Pos = targetPos;
                stillFlying = false;
            }
            else
            {
                Pos += dir * Speed * BattleDef.SecondsPerFrame;
                stillFlying = true;
            }
			
            // The & evaluates both sides, so base.Update runs on the final frame too.
            return stillFlying & base.Update();
        }

        public override void OnDummyRoleStart ()
        {
            base.OnDummyRoleStart();
            shootDis = ShootDis.Get(Level, this.PassiveLevel, ExtraEffectLevel, Caster.Data.FuseSkill);

            Height = HeightL.Get(Level, this.PassiveLevel, ExtraEffectLevel, Caster.Data.FuseSkill);
            
            // Measured from the caster's position, not from the bullet's position after Init's
            // forward offset. For example, caster at (0,0), Dir (1,0) and ShootDis 8 give a target
            // of (8,0).
            targetPos = Caster.Pos + Dir * shootDis;			
        }
    }
}

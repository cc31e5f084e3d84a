/*
 * Flies in a straight line toward the position its directivity target had when the bullet started,
 * and ends on arrival. Height is evaluated from HeightL each time it is read. When the bullet
 * ends, End skills are cast, with directional ones aimed at the stored target. The target
 * reference is then cleared.
 */
namespace BattleSystem
{
	public class ParabolaBullet : ConfigurableBullet, IDirectivityAble
	{
		public LevelVar<double> HeightL = LevelVar<double>.ZERO;

		public double Height
		{
			get { return HeightL.Get(Level, PassiveLevel, ExtraEffectLevel, Caster.Data.FuseSkill);}
		}

		protected BattleAvatar directivityTarget;

		public Vector2f targetPos;
		
		public ParabolaBullet(uint level, uint passiveLevel, uint extraLv, BulletConfig config, ConfigurableBehavior skillDB) : base(level, passiveLevel, extraLv, config, skillDB)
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

			// Snaps onto the target point when it is within one frame's travel. If SecondsPerFrame
			// were 0.05, Speed 30 would give a step of 1.5 units.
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
			
			// The non-short-circuit & keeps base.Update running on the arrival frame, so
			// collisions and triggers still happen there.
			return stillFlying & base.Update();
		}

		protected override void OnBulletEnd()
		{
			foreach (var skill in bulletSkills[(int)Bullet.eBulletEvent.End])
			{
				if (skill is IDirectivityAble)
				{
					(skill as IDirectivityAble).DirectivityTarget = directivityTarget;
				}
				
				skill.Cast(this, null);
			}	
			
			DirectivityTarget = null;
		}

		public BattleAvatar DirectivityTarget
		{
			get { return directivityTarget; }
			set
			{
				directivityTarget = value;
			}
		}

		public override void OnDummyRoleStart ()
		{
			base.OnDummyRoleStart();
			
			// The target point is fixed here, so the bullet does not follow a moving target.
			// DirectivityTarget must be set before the bullet starts.
			targetPos = directivityTarget.Pos;
		}
	}
}

/*
 * Flies out toward its directivity target's starting position under constant deceleration, turns
 * around, and flies back to the caster, ending on arrival. OnDummyRoleStart picks the deceleration
 * so Speed reaches zero at the end of the outbound distance. Update moves the bullet and changes
 * Speed each frame. Once Speed is negative, the direction is recomputed from the caster so the
 * bullet returns. The hit record is cleared once at the turn, so targets can be hit again on the
 * way back.
 */
using System;

namespace BattleSystem
{
	public class BoomerangBullet : ConfigurableBullet, IDirectivityAble
	{
		public LevelVar<double> Offset = LevelVar<double>.ZERO;

		public LevelVar<double> FixDistance = LevelVar<double>.ZERO;

		private Vector2f dir;

		public Vector2f targetPos;

		protected BattleAvatar directivityTarget;

		private double acceleration;

		private double offset;

		private double fixDistance;

		private bool _backFirst = true;

		public BoomerangBullet(uint level, uint passiveLevel, uint extraLv, BulletConfig config, ConfigurableBehavior skillDB) : base(level, passiveLevel, extraLv, config, skillDB)
		{
			
		}

		public bool Back 
		{
			// True once Speed has dropped to zero or below.
			get { return Speed <= 0; }
		}

		public override bool Update()
		{
			if (TimePassed < 0)
			{
				return true;
			}
			
			bool stillFlying = true;
			
			double distance;
			if (Speed < 0)
			{
				dir = Pos - Caster.Pos;
				distance = dir.Length;
				if (fixDistance != 0)
				{
					// With a fixed distance, the vector is divided by fixDistance instead of its
					// own length. Its size then scales with how far the bullet is from the caster.
					dir /= fixDistance;
				}
				else
				{
					dir /= distance;
				}

				// Runs only on the first return frame, so earlier targets become hittable again
				// once.
				if (_backFirst)
				{
					hitChecker.Clear();
					_backFirst = false;
				}				
			}
			else
			{
				distance = Pos.Distance(Caster.Pos);
			}
			double deltaTime = BattleDef.SecondsPerFrame;
			// Constant-acceleration step: s = v·t + a·t²/2, followed by v += a·t.
			double moveDistance = Speed * deltaTime + 0.5 * acceleration * deltaTime * deltaTime;
			this.Speed += acceleration * deltaTime;
				
			this.Pos += dir * moveDistance;
			
			// Ends on the return leg once the remaining distance to the caster is shorter than
			// this frame's step.
			if (distance < Math.Abs(moveDistance) && Speed < 0)
			{
				Pos = Caster.Pos;
				stillFlying = false;
			}

			return stillFlying & base.Update();
		}

		public override void OnDummyRoleStart ()
		{
			base.OnDummyRoleStart();
			offset = Offset.Get(Level, this.PassiveLevel, ExtraEffectLevel, Caster.Data.FuseSkill);
			fixDistance = FixDistance.Get(Level, this.PassiveLevel, ExtraEffectLevel, Caster.Data.FuseSkill);
			
			targetPos = directivityTarget.Pos;
			
			dir = targetPos - Pos ;
			double dis = dir.Length;
			
			dir /= dis;
			// Offset lengthens the outbound distance past the target, or shortens it when
			// negative.
			dis += offset;
			if (fixDistance != 0)
			{
				// From v² = 2·a·d. Speed 20 over a distance of 10 gives acceleration -20, so Speed
				// reaches 0 after 1 s and 10 units.
				acceleration = -1.0 * Speed * Speed / (2.0 * fixDistance);
			}
			else
			{
				acceleration = -1.0 * Speed * Speed / (2.0 * dis);
			}
		}

		public BattleAvatar DirectivityTarget
		{
			get { return directivityTarget; }
			set { directivityTarget = value; }
		}
	}
}

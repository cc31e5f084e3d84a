/*
 * Base for projectile dummy roles. Each frame, Update tests interactive avatars against a squared
 * collision radius and fires Hit skills once per avatar. It also fires Trigger skills at a fixed
 * interval and reports whether the bullet should stay alive. Skills are grouped per eBulletEvent
 * in bulletSkills and are cast with the bullet as caster. OnDummyRoleStart resets per-flight state
 * and announces the bullet to the scene; OnDummyRoleEnd casts End skills, announces disposal and
 * marks the bullet disposed.
 */
using System;
using System.Collections.Generic;

namespace BattleSystem
{
	public abstract class Bullet : DummyRole
	{
		public double CollisionRadius
		{
			get { return Math.Sqrt(collisionRadiusSquared); }
			set { collisionRadiusSquared = value * value; }
		}
		/// <summary>
		/// Stored squared so Update can compare with DistanceSquared without a square root. The
		/// default radius is 0.3, and a value of 0 skips collision checks entirely.
		/// </summary>
		protected double collisionRadiusSquared = (double)0.3f * 0.3f;		

		public double DelayTime = 0;

		public Vector2f MoveDir;

		public bool StopOnBuilding = false;

		public double Speed = 30;

		/// <summary>
		/// 0 means unlimited hits. Otherwise collisions stop and Update returns false once hitCount
		/// reaches this value.
		/// </summary>
		public uint MaxHitCount = 0;

		public uint HitCount
		{
			get { return hitCount; }
		}
		protected uint hitCount;

		public enum eBulletEvent
		{
			Hit,
			Trigger,
			End,
			/// <summary>
			/// Count is the number of events and sizes bulletSkills; it is not an event itself.
			/// </summary>
			Count,
		}
		protected List<List<IBattleSkill>> bulletSkills;

		/// <summary>
		/// Uids already hit in this flight, so each avatar is hit at most once unless a subclass
		/// clears the set.
		/// </summary>
		protected HashSet<string> hitChecker;

		public uint PosLimitMask = 0xFFFFFFFF;

		public BattleRoleDef.eRoleRelationType HitRelationType = BattleRoleDef.eRoleRelationType.Enemy;

		public uint IgnoreType = 0;

		public string StartEffect;

		public string ContinueEffect;

		public string EndEffect;

		public double ForceStartHeight = 0;

		public double ForceEndHeight = 0;

		public double TriggerInterval = 0;
		/// <summary>
		/// Time of the last Trigger. Starting it at -TriggerInterval makes the first Trigger fire
		/// on the first update with TimePassed at 0 or above.
		/// </summary>
		protected double LastTriggerPassed;

		public Bullet()
		{
			bulletSkills = new List<List<IBattleSkill>>();
			hitChecker = new HashSet<string>();
			targetCache = new List<BattleAvatar>();

			for (int i = 0; i < (int)eBulletEvent.Count; ++i)
			{
				bulletSkills.Add(new List<IBattleSkill>());
			}
		}

		public override void OnDummyRoleStart ()
		{
			hitChecker.Clear();
			hitCount = 0;

			LastTriggerPassed = -TriggerInterval;

			Caster.Scene.DispatchEvent(BattleDef.eEvent.BulletAdd, this);
		}

		public override void OnDummyRoleEnd ()
		{
			OnBulletEnd();
			Caster.Scene.DispatchEvent(BattleDef.eEvent.BulletDispose, this);
			this.IsDispose = true;
		}

		protected virtual void OnBulletHit(BattleAvatar HitTarget)
		{
			foreach (var skill in bulletSkills[(int)Bullet.eBulletEvent.Hit])
			{
				if (skill is IDirectivityAble)
				{
					(skill as IDirectivityAble).DirectivityTarget = HitTarget;
				}
				
				skill.Cast(this, null);
			}			
		}

		protected virtual void OnBulletTrigger()
		{
			foreach (var skill in bulletSkills[(int)Bullet.eBulletEvent.Trigger])
			{
				if (skill is IDirectivityAble)
				{
					// Trigger and End skills have no hit avatar to aim at, so directional skills
					// are skipped here. Subclasses that keep a target override these methods.
					continue;
				}
				
				skill.Cast(this, null);
			}
		}

		protected virtual void OnBulletEnd()
		{
			foreach (var skill in bulletSkills[(int)Bullet.eBulletEvent.End])
			{
				if (skill is IDirectivityAble)
				{
					continue;
				}
				
				skill.Cast(this, null);
			}			
		}

		public void AddBulletSkills(Bullet.eBulletEvent type, params IBattleSkill[] skills)
		{
			bulletSkills[(int)type].AddRange(skills);
		}

		/// <summary>
		/// Reused on every collision pass and cleared after use.
		/// </summary>
		private List<BattleAvatar> targetCache;

		public override bool Update()
		{
			// While TimePassed is negative, the bullet stays alive without colliding or
			// triggering.
			if (TimePassed < 0)
			{
				return true;
			}
			
			if (collisionRadiusSquared > 0)
			{
				var hitTargets = (Caster as BattleRole).GetInteractiveAvatars(HitRelationType, targetCache, IgnoreType);
				
				BattleUtils.BattleTargetFilter(this, hitTargets, 0, PosLimitMask, SkillPosMask[(uint)HitRelationType]);
				
				foreach (var avatar in hitTargets)
				{
					// An avatar counts as hit only if it is inside the radius, was not hit before
					// and the hit limit is not yet reached.
					if ((avatar as BattleRole).Pos.DistanceSquared(Pos) < collisionRadiusSquared
						&& !hitChecker.Contains(avatar.Data.Uid) && (MaxHitCount == 0 || MaxHitCount > hitCount))
					{
						hitCount++;
						hitChecker.Add(avatar.Data.Uid);
						OnBulletHit(avatar);	
						if (StopOnBuilding && (avatar.Data.DB.RoleUnitType == BattleRoleDef.eRoleUnitType.Building 
						    || avatar.Data.DB.RoleUnitType == BattleRoleDef.eRoleUnitType.RangedBuilding))
						{
							// With StopOnBuilding set, hitting a building ends the bullet at once,
							// and later avatars in this frame are not hit.
							return false;
						}				
					}
				}
				
				targetCache.Clear();
			}
			
			if (TriggerInterval > 0)
			{
				// Catches up every whole interval since the last trigger. For example, interval
				// 0.5, LastTriggerPassed 1.0 and TimePassed 2.2 give floor(2.4) = 2 triggers,
				// leaving LastTriggerPassed at 2.0.
				uint cnt = (uint)Math.Floor((TimePassed- LastTriggerPassed ) / TriggerInterval) ;
				for (uint i = 0; i < cnt; ++i) {
					LastTriggerPassed += TriggerInterval;
					OnBulletTrigger();				
				}
			}
			
			// Stays alive while hits are below MaxHitCount, and always when MaxHitCount is 0.
			return MaxHitCount == 0 || MaxHitCount > hitCount;
		}

		public override void Init(BattleAvatar caster)
		{
			base.Init(caster);
			Pos += Dir * 0.6f;
		}
	}
}

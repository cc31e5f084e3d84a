/*
 * A bullet that homes on its directivity target, hits it on arrival, then jumps to another
 * eligible avatar within JumpDistance. Unlike the base Bullet, Update does no radius collision;
 * hits happen only on arrival. The bullet ends when chainCount exceeds MaxHitCount or no next
 * target is found. fixedChange and factorChange are evaluated once at start and added to Fixed and
 * Factor as the chain goes on.
 */
using System;
using System.Collections.Generic;

namespace BattleSystem
{
	public class ChainBullet : ConfigurableBullet, IDirectivityAble
	{
		protected BattleAvatar directivityTarget;

		public double JumpDistance
		{
			get { return Math.Sqrt(jumpDistanceSquared); }
			set { jumpDistanceSquared = value * value; }
		}
		/// <summary>
		/// Stored squared for the distance filter; the default jump range is 4.
		/// </summary>
		protected double jumpDistanceSquared = 4 * 4;

		protected uint chainCount = 0;

		public LevelVar<double> FixedChange = LevelVar<double>.ZERO;

		public LevelVar<double> FactorChange = LevelVar<double>.ZERO;

		private double fixedChange;

		private double factorChange;

		public double Fixed = 0;

		public double Factor = 0;		

		List<BattleAvatar> avatarCache = new List<BattleAvatar>();
		
		public bool RepeatHit = false;

		public ChainBullet(uint level, uint passiveLevel, uint extraLv, BulletConfig config, ConfigurableBehavior skillDB) : base(level, passiveLevel, extraLv, config, skillDB)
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
			dir /= distance;
			Dir = dir;

			if (distance < Speed * BattleDef.SecondsPerFrame)
			{
				Pos = directivityTarget.Pos;
				OnBulletHit(directivityTarget);				
				chainCount ++;
				
				// With MaxHitCount 2, arrivals 1 and 2 each choose a next target. Arrival 3 raises
				// chainCount to 3 and the bullet ends, so up to MaxHitCount + 1 avatars are hit.
				if (chainCount <= MaxHitCount)
				{
					if (RepeatHit)
					{
						// RepeatHit clears the history so only the avatar just hit is excluded,
						// which allows bounces back to earlier targets.
						this.hitChecker.Clear();
					}
					this.hitChecker.Add(directivityTarget.Data.Uid);
					
					(Caster as BattleRole).GetInteractiveAvatars(HitRelationType, avatarCache, IgnoreType);
					BattleUtils.BattleTargetFilter(this, avatarCache, jumpDistanceSquared, PosLimitMask, SkillPosMask[(uint)HitRelationType]);
										
					BattleUtils.BattleTargetSort(this, avatarCache, BattleRoleDef.eTargetSelectType.Random, BattleRoleDef.eSortType.HightToLow);
					// After the Random sort, avatars already hit are dropped and the first one
					// left becomes the next target.
					avatarCache.RemoveAll((avatar => hitChecker.Contains(avatar.Data.Uid)));
					
					if (avatarCache.Count > 0)
					{
						directivityTarget = avatarCache[0];				
					}
					else
					{
						// With no candidate left, the count is pushed past the limit so this
						// Update returns false.
						chainCount = MaxHitCount + 1;
					}
				}
				
				// Applied after the hit, from the second arrival on. With Fixed 10 and fixedChange
				// 5, Fixed is 10 during the first two OnBulletHit calls and 15 during the third.
				if (chainCount > 1)
				{
					Fixed += fixedChange;
					Factor += factorChange;
				}
			}
			else
			{
				Pos += dir * Speed * BattleDef.SecondsPerFrame;
			}
			avatarCache.Clear();
			
			return chainCount <= MaxHitCount;
		}

		public override void OnDummyRoleStart ()
		{
			// The count and the per-jump changes are set before base.OnDummyRoleStart runs.
			chainCount = 0;

			fixedChange = FixedChange.Get(Level, this.PassiveLevel, ExtraEffectLevel, Caster.Data.FuseSkill);
			factorChange = FactorChange.Get(Level, this.PassiveLevel, ExtraEffectLevel, Caster.Data.FuseSkill);
			
			base.OnDummyRoleStart();
		}

		protected override void OnBulletEnd()
		{
			// Cleared first. The base OnBulletEnd skips directional skills anyway, so no End skill
			// uses this target.
			this.directivityTarget = null;
			base.OnBulletEnd();
		}

		public BattleAvatar DirectivityTarget
		{
			get { return directivityTarget; }
			set { directivityTarget = value; }
		}
	}
}

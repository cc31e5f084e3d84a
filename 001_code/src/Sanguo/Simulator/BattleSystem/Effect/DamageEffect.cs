/*
 * Resolves one hit of a configured damage effect from its caster onto a target. OnEffectStart
 * turns the level-scaled settings into private numbers and folds in bullet and max-HP bonuses.
 * OnEffectTrigger reads those numbers, rolls base damage and the dodge, block and crit outcome
 * through BattleUtils, then multiplies by rage, unit-type, position, role-count, final and status
 * modifiers. It then passes the result through shields and reflection, writes HP, and grants rage,
 * lifesteal and kill credit to both sides. The protected damage field carries the running value
 * through the helper methods, so the start step must run before any trigger.
 */
using System;
using System.Collections.Generic;

namespace BattleSystem
{
	public class DamageEffect : ConfigurableEffect
	{
		/// <summary>
		/// Pairs a role property with a level-scaled factor; the Pros list of these is passed whole
		/// to BattleUtils.CalculateDamage.
		/// </summary>
		public struct ExtraPro
		{
			public LevelVar<double> ExtraPropFactor;
			public BattleRoleDef.eRoleProp ExtraProp;
		}

		public BattleRoleDef.eRoleAtkType AtkType;
		public LevelVar<double> AtkFactor = LevelVar<double>.ZERO;
		public LevelVar<double> FixDamage = LevelVar<double>.ZERO;
		public LevelVar<double> TargetArmorRate = LevelVar<double>.ZERO;
		public BattleRoleDef.eRoleProp ExtraProp = BattleRoleDef.eRoleProp.Null;
		public LevelVar<double> ExtraPropFactor = LevelVar<double>.ZERO;
		/// <summary>
		/// Its bits are tested against eDamageIgnorType.IgnoreShield and IgnoreReflex below, and
		/// the whole mask is also passed to CorrectionDamage.
		/// </summary>
		public uint IgnorMask = 1u;
		public bool IgnoreDef = false;
		/// <summary>
		/// When set, the target gains rage in proportion to the share of its max HP this hit
		/// actually removed.
		/// </summary>
		public bool RageLess = true;
		public List<ExtraPro> Pros = new List<ExtraPro>();
		public List<BattleEffectConfig> BlockEffects = new List<BattleEffectConfig>();
		public List<BattleEffectConfig> CritEffects = new List<BattleEffectConfig>();
		/// <summary>
		/// Entries are indexed by unit type (0 HeroRole through 5 RangedBuilding); DamagePosFactor
		/// uses 0 Near, 1 Middle, 2 Far. A zero entry leaves damage unchanged.
		/// </summary>
		public List<LevelVar<double>> DamageAddFactor = new List<LevelVar<double>>();
		public List<LevelVar<double>> DamagePosFactor = new List<LevelVar<double>>();
		public bool ForceCrit = false;
		public bool MoreCritFactor = false;
		public LevelVar<double> MaxHpFactor = LevelVar<double>.ZERO;
		public bool AddDamageByRoleOpen = false;
		/// <summary>
		/// The ADBR settings feed AddDamageByRoleCount and are only resolved at start when
		/// AddDamageByRoleOpen is set.
		/// </summary>
		public LevelVar<double> ADBRInitial = LevelVar<double>.ZERO;
		public LevelVar<uint> ADBRIgnore = LevelVar<uint>.ZERO;
		public LevelVar<double> ADBRMax = LevelVar<double>.ZERO;
		public LevelVar<double> ADBRMin = LevelVar<double>.ZERO;
		public bool ADBRPositive = true;
		public LevelVar<uint> ADBRCamp = LevelVar<uint>.ZERO;
		/// <summary>
		/// When set, damage is scaled by the caster's Xp divided by its MaxXp.
		/// </summary>
		public bool RageFactor = false;

		/// <summary>
		/// Running damage value for the current trigger; the AddDamageFactor overloads multiply
		/// into it in place.
		/// </summary>
		protected double damage;
		private double atkFactor;
		private double fixDamage;
		private double _ADBRInitial;
		private uint _ADBRIgnore;
		private double _ADBRMax;
		private double _ADBRMin;
		private uint _ADBRCamp;
		private double _maxHpFactor;
		private double extraPropFactor;
		private double targetArmorRate;

		public DamageEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
			: base(id, level, passiveLevel, extraLv, config, skillDB)
		{
		}

		/// <summary>
		/// Resolves each LevelVar once with the effect's levels and the caster's FuseSkill, so
		/// triggers reuse fixed numbers rather than re-reading the settings.
		/// </summary>
		public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
		{
			atkFactor = AtkFactor.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
			fixDamage = FixDamage.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
			extraPropFactor = ExtraPropFactor.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
			targetArmorRate = TargetArmorRate.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);

			if (AddDamageByRoleOpen)
			{
				_ADBRInitial = ADBRInitial.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
				_ADBRIgnore = ADBRIgnore.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
				_ADBRMax = ADBRMax.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
				_ADBRMin = ADBRMin.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
				_ADBRCamp = ADBRCamp.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
			}

			_maxHpFactor = MaxHpFactor.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
			// The max-HP share grows with the target's damage-weaken value; for example, a factor
			// of 0.1 with a weaken value of 0.5 becomes 0.15.
			_maxHpFactor *= ((BattleRole)target).GetTotalDamageWeakenValue() + 1;

			base.OnEffectStart(target, data);

			if ((EffectStatusMask & (uint)BattleDef.eEffectStatus.FitPhyloParam) != 0)
			{
				// The true variant acts as a multiplier, and only its excess over 1 is added to
				// the attack factor; a value of 1.2 adds 0.2.
				atkFactor += caster.Data.GetSpecialProps((int)BattleRoleDef.SpecialProp.PhyloAtkRate, true) - 1;
				fixDamage += caster.Data.GetSpecialProps((int)BattleRoleDef.SpecialProp.PhyloAtkRate, false);
			}
			// Bullet bonuses are added only for instant effects (Duration 0), so an effect with a
			// duration never gets them.
			if (caster is ChainBullet && Duration == 0)
			{
				atkFactor += (caster as ChainBullet).Factor;
				fixDamage += (caster as ChainBullet).Fixed;
			}
			if (caster is PunctureBullet && Duration == 0)
			{
				atkFactor += (caster as PunctureBullet).Factor;
				fixDamage += (caster as PunctureBullet).Fixed;
			}

			// The max-HP share is turned into flat damage once, from the target's MaxHp at start;
			// for example, MaxHp 10000 at 0.15 adds 1500.
			fixDamage += target.Data[BattleRoleDef.eRoleProp.MaxHp] * _maxHpFactor;
		}

		/// <summary>
		/// Every path returns whether Duration is nonzero, so an instant effect reports false after
		/// its single hit.
		/// </summary>
		public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
		{
			damage = BattleUtils.CalculateDamage(caster.Data, target.Data, AtkType, atkFactor, ExtraProp, extraPropFactor, fixDamage, targetArmorRate, IgnoreDef, Pros, Level, PassiveLevel, ExtraEffectLevel);

			uint collisionMask;
			// collisionMask comes back with the dodge, block and crit bits that drive the branches
			// below.
			damage = BattleUtils.CorrectionDamage(caster.Data, target.Data, damage, caster.Scene.Random, out collisionMask, IgnorMask, ForceCrit, MoreCritFactor);

			// A dodge skips all damage, HP and rage handling and only fires the dodge event.
			if ((collisionMask & (uint)BattleDef.eDamageCollisionType.Dodge) != 0)
			{
				target.DispatchEvent(BattleDef.eEvent.RoleBeHitDodge, target);
				return Duration != 0;
			}
			else
			{
				BattleRoleDef.BattleRoleHurtData hurtData = new BattleRoleDef.BattleRoleHurtData();

				// Block and crit are tested separately, so one hit can be both blocked and
				// critical and run both sets of follow-up effects.
				if ((collisionMask & (uint)BattleDef.eDamageCollisionType.Block) != 0)
				{
					hurtData.IsBlock = true;
					target.DispatchEvent(BattleDef.eEvent.RoleBlock, target);
					if (!caster.IsDispose)
					{
						caster.DispatchEvent(BattleDef.eEvent.AtkBeBlock, caster);
					}

					foreach (BattleEffectConfig effectConfig in BlockEffects)
					{
						// New block effects are created on every blocked hit, initialised with the
						// caster and attached to the target.
						BattleEffect effect = effectConfig.CreateInstance(Level, PassiveLevel, ExtraEffectLevel, SkillDB) as BattleEffect;
						effect.Init(caster);
						target.AddEffects(effect);
					}
				}
				if ((collisionMask & (uint)BattleDef.eDamageCollisionType.Crit) != 0)
				{
					hurtData.IsCrit = true;
					target.DispatchEvent(BattleDef.eEvent.RoleBeCrit, target);
					if (!caster.IsDispose)
					{
						caster.DispatchEvent(BattleDef.eEvent.AtkBeCrit, caster);
					}
					else
					{
						// When a disposed caster is a bullet, the crit credit goes to the bullet's
						// owner instead, if that owner still exists.
						if (caster is Bullet && !(caster as Bullet).Caster.IsDispose)
						{
							(caster as Bullet).Caster.DispatchEvent(BattleDef.eEvent.AtkBeCrit, (caster as Bullet).Caster);
						}
					}

					foreach (BattleEffectConfig effectConfig in CritEffects)
					{
						BattleEffect effect = effectConfig.CreateInstance(Level, PassiveLevel, ExtraEffectLevel, SkillDB) as BattleEffect;
						effect.Init(caster);
						target.AddEffects(effect);
					}
				}

				if (RageFactor)
				{
					// For example, Xp 500 of MaxXp 1000 halves the damage.
					damage *= (double)caster.Data[BattleRoleDef.eRoleProp.Xp] / (double)caster.Data[BattleRoleDef.eRoleProp.MaxXp];
				}
				// Unit-type and position multipliers are applied in turn to the damage field
				// rather than returned.
				AddDamageFactor(target.Data.DB.RoleUnitType);
				AddDamageFactor(target.Data.DB.RolePosType);

				//按剩余角色数增加伤害
				if (AddDamageByRoleOpen)
				{
					damage = AddDamageByRoleCount(caster, target, damage);
				}

				//最低结算为1点伤害
				damage = Math.Max(damage, 1);

				// A physically or magically immune target takes nothing, and the block and crit
				// flags are cleared so the hit shows as plain.
				if (((AtkType == BattleRoleDef.eRoleAtkType.Physical && BattleUtils.checkGod(target.Data[BattleRoleDef.eRoleProp.God], BattleRoleDef.eRoleGodType.SuperPhysical))
					|| (AtkType == BattleRoleDef.eRoleAtkType.Magic && BattleUtils.checkGod(target.Data[BattleRoleDef.eRoleProp.God], BattleRoleDef.eRoleGodType.SuperMagic))))
				{
					damage = 0;
					hurtData.IsCrit = false;
					hurtData.IsBlock = false;
				}
				// Captured before the final and status multipliers; lifesteal below is based on
				// this figure.
				double damageBeforeFinal = damage;
				damage *= caster.Data.GetSpecialProps((int)BattleRoleDef.SpecialProp.FinalDamageAdd, true);
				damage *= target.Data.GetSpecialProps((int)BattleRoleDef.SpecialProp.FinalDamageReduce, true);
				damage = HandleSpecialAdd(damage, target);

				// A DummyRole's hit is credited to its RootCaster for the hurt data and
				// reflection.
				BattleAvatar attacker = Caster is DummyRole ? (Caster as DummyRole).RootCaster : Caster;

				// absorbedDamage ends as the amount the shield soaked, computed as the value
				// before the shield minus the value after it.
				double absorbedDamage = damage;

				if ((IgnorMask & (uint)BattleDef.eDamageIgnorType.IgnoreShield) == 0)
				{
					damage = BattleUtils.ApplyShield(target, damage);
				}
				absorbedDamage -= damage;

				int backDamage = 0;

				if ((IgnorMask & (uint)BattleDef.eDamageIgnorType.IgnoreReflex) == 0)
				{
					// ApplyBackDamage may change damage through ref and returns the integer amount
					// to reflect onto the attacker.
					backDamage = BattleUtils.ApplyBackDamage((BattleRole)attacker, target, ref damage);
				}
				// The reported value is truncated to an int, and the receiveHarm total below uses
				// this truncated value.
				hurtData.Value = (int)damage;
				hurtData.Attacker = attacker;
				hurtData.HurtEffect = this;

				//将伤害控制在当前HP之内
				double hpVerified = Math.Min(damage, target.Data[BattleRoleDef.eRoleProp.Hp]);

				//按受到的伤害占最大HP的比例给受击方回怒气
				if (RageLess)
				{
					// hpVerified is capped at current HP, so overkill gives no extra rage; for
					// example, 250 HP lost out of MaxHp 1000 gives ceil(200) = 200.
					double rage = Math.Ceiling((800 * (hpVerified) / target.Data[BattleRoleDef.eRoleProp.MaxHp]));
					// The rage is delivered as a RageEffect with a zero duration and a direct
					// amount, added to the target like any other effect.
					RageEffect rageEffect = new RageEffect(0, 0, 0, 0, null, null);
					rageEffect.Init(target);
					rageEffect.DirectAdd = (int)rage;
					rageEffect.DurationL = LevelVar<double>.ZERO;
					target.AddEffects(rageEffect);
				}

				if (absorbedDamage != 0)
				{
					target.DispatchEvent(BattleDef.eEvent.RoleAbsorb, target, (int)absorbedDamage);
				}
				// A hit fully soaked by a shield fires only the absorb event; a hit that was not
				// absorbed fires RoleBeHit even when its damage is 0.
				if (damage != 0 || absorbedDamage == 0)
				{
					target.DispatchEvent(BattleDef.eEvent.RoleBeHit, target, hurtData, ForceDisplay);
				}

				target.DispatchEvent(BattleDef.eEvent.BeHit, target);

				//统计伤害受害
				target.Data.receiveHarm += hurtData.Value;

				BattleAvatar rootAttacker = null;
				if (caster is DummyRole)
				{
					rootAttacker = (caster as DummyRole).RootCaster;
				}
				else
				{
					rootAttacker = caster;
				}
				// Lifesteal heals the root attacker by its VampireRate, read as a multiplier, and
				// needs damage before the final multipliers.
				if (!rootAttacker.IsDispose)
				{
					if (rootAttacker.Data.GetSpecialProps((int)BattleRoleDef.SpecialProp.VampireRate, true) != 0 && damageBeforeFinal != 0)
					{
						// The healing base is capped at the absorbed amount plus the target's HP
						// before this hit is written; for example, 800 before final, 100 absorbed
						// and 500 HP gives 600.
						double vampireDamage = damageBeforeFinal >= (absorbedDamage + target.Data[BattleRoleDef.eRoleProp.Hp]) ? (absorbedDamage + target.Data[BattleRoleDef.eRoleProp.Hp]) : damageBeforeFinal;
						//治疗量增益放在这儿处理
						double hpAdd = vampireDamage * rootAttacker.Data.GetSpecialProps((int)BattleRoleDef.SpecialProp.VampireRate, true);
						double hp = rootAttacker.Data[BattleRoleDef.eRoleProp.Hp] + hpAdd;
						// The heal is clamped to MaxHp, but the RoleRecover event reports the full
						// unclamped hpAdd.
						hp = Math.Min(hp, rootAttacker.Data[BattleRoleDef.eRoleProp.MaxHp]);
						rootAttacker.Data.Set(BattleRoleDef.eRoleProp.Hp, (long)hp);
						rootAttacker.DispatchEvent(BattleDef.eEvent.RoleRecover, rootAttacker, (int)hpAdd, 0);
					}
				}

				// Checked before HP is written: the hit can only count as a kill if the target was
				// alive and has no PreventDeath status.
				bool killed = target.Data[BattleRoleDef.eRoleProp.Hp] > 0 && !target.StatusCheck((uint)BattleDef.eEffectStatus.PreventDeath);

				double hpTotal = target.Data[BattleRoleDef.eRoleProp.Hp] - damage;
				// New HP is clamped into the range 0 to MaxHp, and the kill is confirmed only if
				// it lands on exactly 0.
				hpTotal = Math.Max(0, Math.Min(hpTotal, target.Data[BattleRoleDef.eRoleProp.MaxHp]));
				target.Data.Set(BattleRoleDef.eRoleProp.Hp, (long)hpTotal);

				killed &= hpTotal == 0;

				// The killer (the RootCaster for a DummyRole) gains a flat 100 rage and is
				// recorded in KilledBy.
				if (killed)
				{
					if (caster is DummyRole)
					{
						rootAttacker = (caster as DummyRole).RootCaster;
					}
					else
					{
						rootAttacker = caster;
					}
					RageEffect rageEffect = new RageEffect(0, 0, 0, 0, null, null);
					rageEffect.Init(target);
					rageEffect.DirectAdd = 100;
					rageEffect.DurationL = LevelVar<double>.ZERO;
					rootAttacker.AddEffects(rageEffect);
					(target as BattleRole).KilledBy = rootAttacker;
				}

				// Reflected damage is subtracted straight from the attacker's HP, and the same
				// hurtData is reused with the target as the attacker.
				if (backDamage > 0)
				{
					BattleRole attackerRole = (BattleRole)hurtData.Attacker;
					if (!attacker.IsDispose)
					{
						attackerRole.Data.Set(BattleRoleDef.eRoleProp.Hp, attackerRole.Data[BattleRoleDef.eRoleProp.Hp] - backDamage);

						hurtData.HurtEffect = this;
						hurtData.Attacker = target;
						hurtData.IsBlock = false;
						hurtData.IsCrit = false;
						hurtData.Value = backDamage;
						//统计伤害受害
						attackerRole.Data.receiveHarm += hurtData.Value;

						attackerRole.DispatchEvent(BattleDef.eEvent.RoleBeHit, attackerRole, hurtData, ForceDisplay);

						attackerRole.DispatchEvent(BattleDef.eEvent.BeHit, attackerRole);

						// Kill credit for reflection is given only when the target did not die
						// from this same hit.
						if (!killed && attackerRole.Data[BattleRoleDef.eRoleProp.Hp] <= 0)
						{
							if (target is DummyRole)
							{
								rootAttacker = (target as DummyRole).RootCaster;
							}
							else
							{
								rootAttacker = target;
							}
							RageEffect rageEffect = new RageEffect(0, 0, 0, 0, null, null);
							rageEffect.Init(target);
							rageEffect.DirectAdd = 100;
							rageEffect.DurationL = LevelVar<double>.ZERO;
							rootAttacker.AddEffects(rageEffect);
							attackerRole.KilledBy = rootAttacker;
						}
					}
				}
				return Duration != 0;
			}
		}

		/// <summary>
		/// Multiplies damage by the entry for the target's unit type; an empty list leaves damage
		/// unchanged.
		/// </summary>
		private void AddDamageFactor(BattleRoleDef.eRoleUnitType type)
		{
			if (DamageAddFactor.Count > 0)
			{
				switch (type)
				{
					case BattleRoleDef.eRoleUnitType.HeroRole:
						damage *= (DamageAddFactor[0].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill) == 0 ? 1 : DamageAddFactor[0].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill));
						break;
					case BattleRoleDef.eRoleUnitType.Enemy:
						damage *= (DamageAddFactor[1].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill) == 0 ? 1 : DamageAddFactor[1].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill));
						break;
					case BattleRoleDef.eRoleUnitType.BOSS:
						damage *= (DamageAddFactor[2].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill) == 0 ? 1 : DamageAddFactor[2].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill));
						break;
					case BattleRoleDef.eRoleUnitType.Building:
						damage *= (DamageAddFactor[3].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill) == 0 ? 1 : DamageAddFactor[3].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill));
						break;
					case BattleRoleDef.eRoleUnitType.Summonm:
						damage *= (DamageAddFactor[4].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill) == 0 ? 1 : DamageAddFactor[4].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill));
						break;
					case BattleRoleDef.eRoleUnitType.RangedBuilding:
						damage *= (DamageAddFactor[5].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill) == 0 ? 1 : DamageAddFactor[5].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill));
						break;
				}
			}
		}

		/// <summary>
		/// Multiplies damage by the entry for the target's position type; an empty list or a zero
		/// entry leaves damage unchanged.
		/// </summary>
		private void AddDamageFactor(BattleRoleDef.eRolePosType type)
		{
			if (DamagePosFactor.Count > 0)
			{
				switch (type)
				{
					case BattleRoleDef.eRolePosType.Near:
						damage *= (DamagePosFactor[0].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill) == 0 ? 1 : DamagePosFactor[0].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill));
						break;
					case BattleRoleDef.eRolePosType.Middle:
						damage *= (DamagePosFactor[1].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill) == 0 ? 1 : DamagePosFactor[1].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill));
						break;
					case BattleRoleDef.eRolePosType.Far:
						damage *= (DamagePosFactor[2].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill) == 0 ? 1 : DamagePosFactor[2].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill));
						break;
				}
			}
		}

		/// <summary>
		/// Scales damage by a factor that moves with the number of roles in the chosen camp. For
		/// example, with initial 1.0, max 1.5, min 1.0, campCount 5, three roles and one ignored,
		/// RoleCount is 2, the step is 0.5/4 = 0.125, and the factor is 1.25. When ADBRPositive is
		/// false the factor would be 0.75 and is clamped up to 1.0.
		/// </summary>
		private double AddDamageByRoleCount(BattleAvatar caster, BattleAvatar target, double damage)
		{
			int RoleCount = 0;
			int campCount = 0;

			double HitFactor = _ADBRInitial;
			double perfactor = 0;

			// Camp 0 counts Self, 1 counts Enemy and 2 counts both; any other value leaves both
			// counts at 0.
			switch (_ADBRCamp)
			{
				case 0:
					RoleCount = caster.Scene.RolesDic[BattleDef.eAvatarCamp.Self].Count;
					campCount = caster.Scene.MyRolesCount;
					break;
				case 1:
					RoleCount = caster.Scene.RolesDic[BattleDef.eAvatarCamp.Enemy].Count;
					campCount = caster.Scene.EnemyRolesCount;
					break;
				case 2:
					RoleCount = caster.Scene.RolesDic[BattleDef.eAvatarCamp.Self].Count + caster.Scene.RolesDic[BattleDef.eAvatarCamp.Enemy].Count;
					campCount = caster.Scene.MyRolesCount + caster.Scene.EnemyRolesCount;
					break;
			}
			RoleCount -= (int)_ADBRIgnore;

			// The divisor is at least 1, so a camp of one or zero roles does not divide by zero.
			perfactor = (_ADBRMax - _ADBRMin) / Math.Max(campCount - 1, 1);

			if (!ADBRPositive)
			{
				perfactor = -perfactor;
			}

			HitFactor += (RoleCount) * perfactor;
			HitFactor = Math.Min(HitFactor, _ADBRMax);
			HitFactor = Math.Max(HitFactor, _ADBRMin);

			return damage * HitFactor;
		}

		/// <summary>
		/// Applies each status, attack-type, sex and faction multiplier in turn, so any that match
		/// stack multiplicatively.
		/// </summary>
		private double HandleSpecialAdd(double damage, BattleAvatar target)
		{
			double newDamage = damage;
			//目标状态修正功能
			newDamage = ApplySpecialAdd(newDamage, BattleRoleDef.SpecialProp.AbnormalControl, target);
			newDamage = ApplySpecialAdd(newDamage, BattleRoleDef.SpecialProp.BurningDamage, target);
			newDamage = ApplySpecialAdd(newDamage, BattleRoleDef.SpecialProp.PoisonDamageAdd, target);
			newDamage = ApplySpecialAdd(newDamage, BattleRoleDef.SpecialProp.BleedDamage, target);
			//攻击类型修正
			newDamage = ApplySpecialAdd(newDamage, BattleRoleDef.SpecialProp.PhysicsDamage, target);
			newDamage = ApplySpecialAdd(newDamage, BattleRoleDef.SpecialProp.MagicDamage, target);
			//性别修正
			newDamage = ApplySpecialAdd(newDamage, BattleRoleDef.SpecialProp.MaleDamage, target);
			newDamage = ApplySpecialAdd(newDamage, BattleRoleDef.SpecialProp.FemaleDamage, target);
			//国家修正
			newDamage = ApplySpecialAdd(newDamage, BattleRoleDef.SpecialProp.WeiDamage, target);
			newDamage = ApplySpecialAdd(newDamage, BattleRoleDef.SpecialProp.ShuDamage, target);
			newDamage = ApplySpecialAdd(newDamage, BattleRoleDef.SpecialProp.WuDamage, target);
			newDamage = ApplySpecialAdd(newDamage, BattleRoleDef.SpecialProp.TaDamage, target);
			//控制类

			newDamage = ApplySpecialAdd(newDamage, BattleRoleDef.SpecialProp.ControlDamage, target);

			return newDamage;
		}

		/// <summary>
		/// Tests one condition for the given prop and, if it holds, multiplies by the target's
		/// value for that prop. Status conditions are checked on the target and the attack-type
		/// ones on AtkType. The sex and faction ones compare entries 0 and 5 of the caster's DB
		/// Types.
		/// </summary>
		private double ApplySpecialAdd(double damage, BattleRoleDef.SpecialProp prop, BattleAvatar target)
		{
			bool correct = false;

			switch (prop)
			{
				case BattleRoleDef.SpecialProp.AbnormalControl:
					if (target.StatusCheck((uint)BattleDef.eEffectStatus.Burn) || target.StatusCheck((uint)BattleDef.eEffectStatus.Poison) || target.StatusCheck((uint)BattleDef.eEffectStatus.Bleed))
					{
						correct = true;
					}
					break;
				case BattleRoleDef.SpecialProp.BurningDamage:
					if (target.StatusCheck((uint)BattleDef.eEffectStatus.Burn))
					{
						correct = true;
					}
					break;
				case BattleRoleDef.SpecialProp.PoisonDamageAdd:
					if (target.StatusCheck((uint)BattleDef.eEffectStatus.Poison))
					{
						correct = true;
					}
					break;
				case BattleRoleDef.SpecialProp.BleedDamage:
					if (target.StatusCheck((uint)BattleDef.eEffectStatus.Bleed))
					{
						correct = true;
					}
					break;
				case BattleRoleDef.SpecialProp.PhysicsDamage:
					if (AtkType == BattleRoleDef.eRoleAtkType.Physical)
					{
						correct = true;
					}
					break;
				case BattleRoleDef.SpecialProp.MagicDamage:
					if (AtkType == BattleRoleDef.eRoleAtkType.Magic)
					{
						correct = true;
					}
					break;
				case BattleRoleDef.SpecialProp.MaleDamage:
					if (caster.Data.DB.Types[0] == (int)BattleRoleDef.eRoleSexType.Boy)
					{
						correct = true;
					}
					break;
				case BattleRoleDef.SpecialProp.FemaleDamage:
					if (caster.Data.DB.Types[0] == (int)BattleRoleDef.eRoleSexType.Girl)
					{
						correct = true;
					}
					break;
				case BattleRoleDef.SpecialProp.WeiDamage:
					if (caster.Data.DB.Types[5] == 1)
					{
						correct = true;
					}
					break;
				case BattleRoleDef.SpecialProp.ShuDamage:
					if (caster.Data.DB.Types[5] == 2)
					{
						correct = true;
					}
					break;
				case BattleRoleDef.SpecialProp.WuDamage:
					if (caster.Data.DB.Types[5] == 3)
					{
						correct = true;
					}
					break;
				case BattleRoleDef.SpecialProp.TaDamage:
					if (caster.Data.DB.Types[5] == 4)
					{
						correct = true;
					}
					break;
				case BattleRoleDef.SpecialProp.ControlDamage:
					if (target.StatusCheck((uint)BattleDef.eEffectStatus.Dizzy) || target.StatusCheck((uint)BattleDef.eEffectStatus.Sleep) || target.StatusCheck((uint)BattleDef.eEffectStatus.Confine)
						|| target.StatusCheck((uint)BattleDef.eEffectStatus.Impacted) || target.StatusCheck((uint)BattleDef.eEffectStatus.Whoosh) || target.StatusCheck((uint)BattleDef.eEffectStatus.Flyup)
						|| target.StatusCheck((uint)BattleDef.eEffectStatus.Palsy) || target.StatusCheck((uint)BattleDef.eEffectStatus.Steady))
					{
						correct = true;
					}
					break;
			}
			if (correct)
			{
				// The multiplier always comes from the target's special props, using the same prop
				// id that chose the condition.
				damage *= target.Data.GetSpecialProps((int)prop, true);
			}

			return damage;
		}
	}
}

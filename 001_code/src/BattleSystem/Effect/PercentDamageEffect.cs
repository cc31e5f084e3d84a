/*
 * Deals damage equal to a percentage of one of the target's properties on each trigger. The factor
 * is resolved once at start. Each trigger computes raw damage, reduces it by armor for the
 * physical or magic attack type, and rolls crit and block unless IgnorMask masks them out. It then
 * dispatches a RoleBeHit event and subtracts the damage from the target's Hp. The return value is
 * whether Duration is nonzero.
 */
namespace BattleSystem
{
	#region Using
	// ReSharper disable RedundantUsingDirective
	using System;
	// ReSharper restore RedundantUsingDirective
	#endregion

	/// <summary>
	/// 百分比伤害效果
	/// </summary>
	public class PercentDamageEffect : ConfigurableEffect
	{
		/// <summary>
		/// 攻击类型
		/// </summary>
		public BattleRoleDef.eRoleAtkType AtkType;

		/// <summary>
		/// Resolved at start, so level changes while the effect runs are not picked up.
		/// </summary>
		private double atkFactor;
		/// <summary>
		/// 百分比伤害系数
		/// </summary>
		public LevelVar<double> AtkFactor = LevelVar<double>.ZERO;
		/// <summary>
		/// Raw damage from the latest trigger, before armor, crit and block.
		/// </summary>
		private double damage = 0;
		/// <summary>
		/// 取的属性组合 Hp|MaxHp 
		/// </summary>
		public BattleRoleDef.eRoleProp Type = BattleRoleDef.eRoleProp.Hp;
		/// <summary>
		/// 命中附加规则Miss2闪避 = 1,Crit2暴击 = 2,Miss2格挡 = 4,
		/// </summary>
		public uint IgnorMask = 1;

		/// <summary>
		/// When true, effective armor is 0 and the divisor becomes 1, leaving damage unreduced
		/// before crit and block.
		/// </summary>
		public bool IgnoreDef = false;

		public PercentDamageEffect(UInt32 id, uint level, uint passiveLevel, uint extraLv,BattleEffectConfig config, ConfigurableBehavior skillDB)
			: base(id, level, passiveLevel, extraLv, config, skillDB)
		{

		}

		public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
		{
			base.OnEffectStart(target, data);
			atkFactor = AtkFactor.Get(Level, PassiveLevel, ExtraEffectLevel,caster.Data.FuseSkill);
		}

		public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
		{
			double realDamage = 0;
			double effectiveArmor = 0;

			// Example: Type Hp, target Hp 2000 and factor 0.05 give 100.
			damage = target.Data[Type] * atkFactor;

			// Attack types other than these two match no case, leaving realDamage at 0 before crit
			// and block.
			switch (AtkType)
			{
				case BattleRoleDef.eRoleAtkType.Physical:
					effectiveArmor = IgnoreDef? 0: target.Data[BattleRoleDef.eRoleProp.PArmor] - Caster.Data[BattleRoleDef.eRoleProp.PPiercing];

					realDamage = damage;
					// Example: damage 100, armor 300, piercing 100 and attack strength 200 give
					// effective armor 200, so 100 / (1 + 200/200) = 50; the result is floored at
					// 1.
					realDamage /= 1 + effectiveArmor / Caster.Data[BattleRoleDef.eRoleProp.PAttackStrength];
					realDamage = MathEx.Max(realDamage, 1);
					break;
				case BattleRoleDef.eRoleAtkType.Magic:
					//同理法术
					effectiveArmor = IgnoreDef? 0 : target.Data[BattleRoleDef.eRoleProp.MArmor] - Caster.Data[BattleRoleDef.eRoleProp.MPiercing];

					realDamage = damage;
					realDamage /= 1 + effectiveArmor / Caster.Data[BattleRoleDef.eRoleProp.MAttackStrength];
					realDamage = Math.Max(realDamage, 1);
					break;
			}

			//暴击
			var crit = false;
			// A set Crit bit in IgnorMask skips the crit roll.
			if ((IgnorMask & (uint)BattleDef.eDamageCollisionType.Crit) == 0)
			{
				double totalCrit = Caster.Data[BattleRoleDef.eRoleProp.Crit] - target.Data[BattleRoleDef.eRoleProp.ResistCrit];
				// Example: Crit 500 and ResistCrit 100 give 400 / 101 ≈ 3.96, capped at 0.33. A
				// negative chance never crits, because NextDouble is never below 0.
				totalCrit /= (target.Data[BattleRoleDef.eRoleProp.ResistCrit] + 1);
				totalCrit = Math.Min(totalCrit, 0.33f);
				crit = Caster.Scene.Random.NextDouble() <= totalCrit;
			}

			//格挡
			var block = false;
			if ((IgnorMask & (uint)BattleDef.eDamageCollisionType.Block) == 0)
			{
				double totalBlock = target.Data[BattleRoleDef.eRoleProp.Block] - Caster.Data[BattleRoleDef.eRoleProp.BreakHit];

				totalBlock /= (target.Data[BattleRoleDef.eRoleProp.Block] + 1);
				// Block uses the same formula shape, with Block against BreakHit, and is capped at
				// 0.66.
				totalBlock = Math.Min(totalBlock, 0.66f);
				block = Caster.Scene.Random.NextDouble() <= totalBlock;
			}


			var hurt = new BattleRoleDef.BattleRoleHurtData();
			if (crit)
			{
				// The crit multiplier is 2 plus CritHurt/10000; CritHurt 5000 gives 2.5. A block
				// then halves it, so crit and block together give 1.25 times.
				realDamage *= 2f + Caster.Data[BattleRoleDef.eRoleProp.CritHurt] / 10000f;
				hurt.IsCrit = true;
			}
			if (block)
			{
				realDamage *= 0.5f;
				hurt.IsBlock = true;
			}

			// Truncated to int for the event; the Hp subtraction below uses the double realDamage,
			// not hurt.Value.
			hurt.Value= (int) realDamage;
			// Damage from a DummyRole is credited to its RootCaster.
			hurt.Attacker = Caster is DummyRole ? (Caster as DummyRole).RootCaster : Caster;
			hurt.HurtEffect = this;
			// Dispatched before Hp is reduced, so listeners see the pre-hit Hp.
			target.DispatchEvent(BattleDef.eEvent.RoleBeHit, target, hurt);

			var remainingHp = target.Data[BattleRoleDef.eRoleProp.Hp] - realDamage;
			target.Data.Set(BattleRoleDef.eRoleProp.Hp, (long)remainingHp);

			return Duration != 0;

		}

		
	}
}

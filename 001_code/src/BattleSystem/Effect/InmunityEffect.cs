/*
 * Keeps itself in the target role's AllInmunityEffects while active. Check returns true when an
 * incoming effect matches an entry by script name and id. For entries that do not match, it strips
 * their roleState bits from that effect's status mask.
 */
namespace BattleSystem
{
	#region Using
	// ReSharper disable RedundantUsingDirective
	using System;
	// ReSharper restore RedundantUsingDirective
	#endregion
public class InmunityEffect : ConfigurableEffect
	{
		public Inmunity.EffectInfo[] Effects;

		public InmunityEffect(UInt32 id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
			: base(id, level, passiveLevel,extraLv, config, skillDB)
		{
		}

		public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
		{
			base.OnEffectStart(target, data);
			((BattleRole)target).AllInmunityEffects.Add(this);
		}

		public override void OnEffectEnd(BattleAvatar target, BattleRoleData data)
		{
			base.OnEffectEnd(target, data);
			((BattleRole)target).AllInmunityEffects.Remove(this);
		}

		public bool Check(BattleEffect effect)
		{
			var scriptName = effect.GetType().Name;
			for (int i = 0; i < Effects.Length; ++i)
			{
				// An entry counts here only if it names a script or an id; e.g. empty ScriptName
				// with id 5 matches any effect whose ID is 5.
				if ((!Effects[i].ScriptName.IsNullOrEmpty() || Effects[i].id != 0)
					&& ((Effects[i].ScriptName.IsNullOrEmpty() || Effects[i].ScriptName == scriptName)
					&& (Effects[i].id <= 0 || Effects[i].id == effect.ID)))
				{
					return true;
				}

				if ((effect.EffectStatusMask & Effects[i].roleState) != 0)
				{
					effect.EffectStatusMask &= ~Effects[i].roleState;
				}

			}
			return false;
		}
	}
}

/*
 * On start, the target role is asked to clear effects selected by DispelMask, with both flags set
 * to true, and the trigger override simply returns false.
 */
#region Using
namespace BattleSystem
{
	// ReSharper disable RedundantUsingDirective
	using System;
	// ReSharper restore RedundantUsingDirective
	#endregion

/// <summary>
	/// 驱散
	/// </summary>
	public class DispelEffect : ConfigurableEffect
	{
		/// <summary>
		/// Passed unchanged to ClearEffects, so the default of 0 is what is sent unless
		/// configuration sets it.
		/// </summary>
		public uint DispelMask = 0;

		public DispelEffect(UInt32 id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
			: base(id, level, passiveLevel,extraLv, config, skillDB)
		{
		}

		public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
		{
			base.OnEffectStart(target, data);
			((BattleRole)target).ClearEffects(true, true, DispelMask);
		}

		public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
		{
			return false;
		}
	}
}

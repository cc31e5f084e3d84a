/*
 * While active, watches the target for EffectStart events and, when a new effect starts on the
 * caster, tests it against the configured conditions. A match applies fresh instances of
 * AddEffects to that role. Every AndConditions entry must match, and at least one OrConditions
 * entry must match unless that array is empty. Effects this object created are tracked so their
 * own start event does not re-trigger it.
 */
namespace BattleSystem
{
	#region Using
	// ReSharper disable RedundantUsingDirective
	using System;
	using System.Collections.Generic;
	// ReSharper restore RedundantUsingDirective
	#endregion

public class EffectTriggerEffect : ConfigurableEffect
	{
		public EffectTrigger.Condition[] OrConditions;
		public EffectTrigger.Condition[] AndConditions;
		public BattleEffectConfig[] AddEffects;
		public HashSet<BattleEffect> SelfAddEffect;

		public EffectTriggerEffect(UInt32 id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
			: base(id, level, passiveLevel,extraLv, config, skillDB)
		{
			DurationL = LevelVar<double>.ZERO;
			SelfAddEffect = new HashSet<BattleEffect>();
		}

		public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
		{
			base.OnEffectStart(target, data);
			target.AddEvent(BattleDef.eBattleAvatarEvent.EffectStart, onAddEffect);
		}

		public override void OnEffectEnd(BattleAvatar target, BattleRoleData data)
		{
			base.OnEffectEnd(target, data);
			target.RemoveEvent(BattleDef.eBattleAvatarEvent.EffectStart, onAddEffect);
			SelfAddEffect.Clear();
		}

		private void onAddEffect(object[] args)
		{
			var avatar = (BattleAvatar)args[0];
			var effect = (BattleEffect)args[1];
			if (SelfAddEffect.Contains(effect))
				SelfAddEffect.Remove(effect);
			else if (avatar == Caster)
				checkEffects((BattleRole)avatar, effect);
		}

		private void checkEffects(BattleRole target, BattleEffect effect)
		{
			var scriptName = effect.GetType().Name;
			for (int i = 0; i < AndConditions.Length; ++i)
			{
				if (!check(AndConditions[i], target, scriptName, effect))
				{
					return;
				}
			}

			bool allowTrigger = OrConditions.Length == 0;
			for (int i = 0; i < OrConditions.Length; ++i)
			{
				if (check(OrConditions[i], target, scriptName, effect))
				{
					allowTrigger = true;
					break;
				}
			}

			if (allowTrigger)
				triggerAddEffect(target);
		}

		private bool check(EffectTrigger.Condition condition, BattleRole target, string effectScriptName, BattleEffect effect)
		{
			// A field at its empty value (roleState <= 0, empty ScriptName, id <= 0) matches
			// anything; e.g. roleState 0, ScriptName equal to the effect's class name and id 0
			// matches any effect of that class.
			return (condition.roleState <= 0 || (effect.EffectStatusMask & condition.roleState) != 0) 
				&& (condition.ScriptName.IsNullOrEmpty() || condition.ScriptName == effectScriptName)
				&& (condition.id <= 0 || condition.id == effect.ID);
		}

		private void triggerAddEffect(BattleRole target)
		{
			for (int i = 0; i < AddEffects.Length; ++i)
			{
				var effect = (BattleEffect)AddEffects[i].CreateInstance(Level, PassiveLevel,ExtraEffectLevel, SkillDB);
				// Recorded before the effect is added, so that if adding it raises EffectStart,
				// onAddEffect already recognises it and only removes it from the set.
				SelfAddEffect.Add(effect);
				target.AddEffects(effect);
				effect.Init(target);	
			}
		}
	}
}

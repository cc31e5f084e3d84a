/*
 * Provides a role that borrows its data, aggro, scene, skill position mask and target queries from
 * the avatar that created it. The setters for these properties discard the value. Init must run
 * before any of these getters are used, since they all read Caster.
 */
using System.Collections.Generic;

namespace BattleSystem
{
	public class DummyRole : BattleRole
	{
		public BattleAvatar Caster;

		public BattleAvatar RootCaster {
			get {
				// Walks up through nested dummy roles, so a dummy created by another dummy that a
				// hero created returns the hero.
				if (this.Caster is DummyRole) {
					return (this.Caster as DummyRole).RootCaster;
				} else {
					return this.Caster;
				}
			}
		}

		public double TimeOut = 60;
		
		public double TimePassed;

		public DummyRole ()
		{

		}

		/// <summary>
		/// Copies the caster's position and direction as they are at this moment, then starts the
		/// role with an idle behavior.
		/// </summary>
		public virtual void Init(BattleAvatar caster)
		{
			Caster = caster;
			Pos = caster.Pos;
			Dir = caster.Dir;

			Init(new IdleBehavior());
		}

		public override BattleRoleData Data {
			get {
				return Caster.Data;
			}
			set {
				
			}
		}

		public override BattleAggro Aggro {			
			get {				
				return (Caster as BattleRole).Aggro;
			}
			set {
				
			}
		}		

		public override List<BattleAvatar> GetInteractiveAvatars (BattleRoleDef.eRoleRelationType type, List<BattleAvatar> buffer = null, uint ignorType = 0, bool ignorDeath = true, int roleFlagMask = 1)
		{
			return (Caster as BattleRole).GetInteractiveAvatars(type, buffer, ignorType, ignorDeath, roleFlagMask);
		}

		public override BattleScene Scene {
			get {
				return Caster.Scene;
			}
			set {
				
			}
		}

		public override uint[] SkillPosMask {
			get {
				return	((BattleRole)RootCaster).SkillPosMask;
			}
			set {
				
			}
		}

		public virtual bool Update()
		{
			return false;
		}
		
		public virtual void OnDummyRoleStart()
		{

		}

		public virtual void OnDummyRoleEnd()
		{

		}
	}
}

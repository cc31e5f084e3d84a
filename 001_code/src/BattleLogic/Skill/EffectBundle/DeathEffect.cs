/*
 * Marks a role dead: it carries the Death status mask with zero duration and sets the target's Hp
 * to 0 when started.
 */
namespace BattleSystem
{
	public class DeathEffect : BattleEffect
	{
		public DeathEffect() : base( 0 )
		{
			DurationL = LevelVar<double>.ZERO;
			cover = true;
			EffectStatusMask = (uint)BattleRole.eRoleStatus.Death;
		}
		
		public override void OnEffectStart( BattleAvatar target ,BattleRoleData data)
		{
			base.OnEffectStart( target ,data);
			data.Set( BattleRoleDef.eRoleProp.Hp , 0 ,false );
		}
	}
}

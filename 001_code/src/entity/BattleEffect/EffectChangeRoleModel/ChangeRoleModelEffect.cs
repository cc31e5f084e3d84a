/*
 * Carries a NewModel name on a configurable effect that is otherwise built and started like its
 * base.
 */
namespace BattleSystem
{
	public class ChangeRoleModelEffect : ConfigurableEffect
	{		
		public string NewModel;

		public ChangeRoleModelEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
			: base(id, level,passiveLevel,extraLv, config, skillDB)
		{
			
		}
	}
}

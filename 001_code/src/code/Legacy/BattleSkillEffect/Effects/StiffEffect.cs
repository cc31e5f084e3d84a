/*
 * Puts a target into hit-stun. The effect defaults to 0.6 seconds and covers the Stiff status. A
 * trigger is refused for targets flagged NoHurtAction, and starting the effect hands the target a
 * StiffBehavior with the same duration.
 */
namespace BattleSystem
{
    public class StiffEffect:ConfigurableEffect
    {
        public bool ForceInterrupt = false;

        public bool BeenInterrupted = true;

        public StiffEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
            : base(id, level, passiveLevel, extraLv, config, skillDB)
        {
            Duration = 0.6f;
            cover = true;
            EffectStatusMask = (uint)BattleRole.eRoleStatus.Stiff;
        }

        public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
        {
            // 动作不可击退,不引发角色进入受击硬直
            if (BattleUtils.checkGod(target.Data[BattleRoleDef.eRoleProp.God], BattleRoleDef.eRoleGodType.NoHurtAction))
                return false;

            return base.OnEffectTrigger(target, data);
        }

        public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
        {
            base.OnEffectStart(target, data);

            StiffBehavior behavior = new StiffBehavior();
            behavior.Duration = Duration;
            behavior.BeenInterrupted = BeenInterrupted;
            // The behavior interrupts the current one when ForceInterrupt is set or the target is
            // standing.
            target.DoBehavior(behavior, ForceInterrupt || target.CurrentBehavior.ID == (uint)BattleRoleActionConfig.ActionID.STAND);
        }
    }
}

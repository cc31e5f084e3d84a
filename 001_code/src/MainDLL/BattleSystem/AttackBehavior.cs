/*
 * Attack behavior lasting one second with a single awake time at 0.4. Its activity casts a sector
 * skill, built once with zero arguments and a null, on the acting avatar, and it returns false to
 * every interrupt request.
 */
namespace BattleSystem
{
    //Behavior of attack
    public class AttackBehavior : BattleBehavior
    {
        private BattleEffectSkill attackSkill;

        public AttackBehavior() : base((uint) BattleRoleDef.eBehaviorType.Attack)
        {
            Duration = 1f;
            AwakeTimes.Add(0.4f);
            attackSkill = new SectorSkill(0, 0, 0, null);
        }

        public override bool OnBehaviorActivity(BattleAvatar avatar, double time)
        {
            attackSkill.Cast(avatar);
            return true;
        }

        public override bool OnBehaviorInterrupt(BattleBehavior incomingBehavior)
        {
            return false;
        }
    }
}

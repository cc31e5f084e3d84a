/*
 * Stiff behavior lasting 0.6. Its interrupt answer is the public BeenInterrupted flag, which
 * defaults to true until set false.
 */
namespace BattleSystem
{
    //context of being stuck
    public class StiffBehavior : BattleBehavior
    {
        public bool BeenInterrupted = true;

        public StiffBehavior() : base((uint) BattleRoleDef.eBehaviorType.Stiff)
        {
            Duration = 0.6f;
        }

        public override bool OnBehaviorInterrupt(BattleBehavior incomingBehavior)
        {
            return BeenInterrupted;
        }
    }
}

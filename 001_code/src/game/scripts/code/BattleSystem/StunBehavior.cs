/*
 * Behavior with fixed id 5 returning false to every interrupt check.
 */
namespace BattleSystem {
    internal class StunBehavior : BattleBehavior {

        public StunBehavior() : base(5){
        }

        public override bool OnBehaviorInterrupt(BattleBehavior incomingBehavior)
        {
            return false;
        }
    }
}

/*
 * Behavior with fixed id 6 returning false to every interrupt check.
 */
namespace BattleSystem {
    class FrozenBehavior : BattleBehavior {

        public FrozenBehavior() : base(6) {

        }

        public override bool OnBehaviorInterrupt(BattleBehavior incomingBehavior)
        {
            return false;
        }
    }
}

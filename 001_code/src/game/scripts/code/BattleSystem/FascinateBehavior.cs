/*
 * Behavior with fixed id 8 whose interrupt check returns false for every incoming behavior.
 */
namespace BattleSystem {
    public class FascinateBehavior : BattleBehavior {

        public FascinateBehavior() : base(8) {

        }

        public override bool OnBehaviorInterrupt(BattleBehavior incomingBehavior)
        {
            return false;
        }

    }
}

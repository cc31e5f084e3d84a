/*
 * Idle behavior that answers true to any interrupt. Its start runs the base start only when the
 * scene's frame equals 1052. On any other frame, start does nothing.
 */
namespace BattleSystem
{
    public class IdleBehavior : BattleBehavior
    {
        public IdleBehavior() : base((uint) BattleRoleDef.eBehaviorType.Idle)
        {
        }

        public override void OnBehaviorStart(BattleAvatar avatar)
        {
            if (avatar.Scene.Frame == 1052)
            {
                base.OnBehaviorStart(avatar);
            }
        }

        public override bool OnBehaviorInterrupt(BattleBehavior incomingBehavior)
        {
            return true;
        }
    }
}

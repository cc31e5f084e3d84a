/*
 * Moves an avatar in a straight line toward Destination, advancing Speed times the frame length
 * each frame. The behavior ends by snapping onto the target once the remaining distance is shorter
 * than one step.
 */
namespace BattleSystem {
    public class MoveToBehavior : BattleBehavior {


        public bool SpeedOverride = false;
        public double Speed = 3d;
        public bool TurnRound = true;
        public Vector2f Destination = Vector2f.ZERO;

        public MoveToBehavior(): base(7) {
        }

        /// <summary>
        /// A repeated move copies the incoming parameters and restarts, so the newest destination
        /// and speed settings win.
        /// </summary>
        public override void OnBehaviorRefresh(BattleAvatar avatar, BattleBehavior incomingBehavior)
        {
            SpeedOverride = ((MoveToBehavior)incomingBehavior).SpeedOverride;
            Speed = ((MoveToBehavior)incomingBehavior).Speed;
            TurnRound = ((MoveToBehavior)incomingBehavior).TurnRound;
            Destination = ((MoveToBehavior)incomingBehavior).Destination;

            OnBehaviorStart(avatar);
        }

        public override bool OnBehaviorActivity(BattleAvatar avatar, double time)
        {
            var dir = Destination - avatar.Pos;
            var distance = avatar.Pos.Distance(Destination);
            dir = dir / distance;
            // Without SpeedOverride, the Speed field is overwritten with the avatar's MoveSpeed
            // every frame.
            Speed = SpeedOverride ? Speed : avatar.Data[BattleRoleDef.eRoleProp.MoveSpeed];
            double step = Speed * BattleDef.SecondsPerFrame;

            // Returning false ends the behavior after the position has been set exactly to
            // Destination.
            if(distance < step)
            {
                avatar.Pos =Destination;
                return false;
            }

            if(TurnRound)
            {
                avatar.Dir = dir;
            }

            avatar.Pos += dir* step;

            return true;
        }

        /// <summary>
        /// Any incoming behavior may cut a move short.
        /// </summary>
        public override bool OnBehaviorInterrupt(BattleBehavior incomingBehavior)
        {
            return true;
        }
    }
}

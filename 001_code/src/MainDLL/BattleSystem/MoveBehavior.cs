/*
 * Moves an avatar in a straight line each frame. The caller sets Dir, SpeedOverride, Speed and
 * TurnRound. A refresh with another MoveBehavior copies those four fields and reapplies the start
 * step, and any incoming behavior may interrupt the move.
 */
namespace BattleSystem
{
    //context of move
    public class MoveBehavior : BattleBehavior
    {
        public Vector2f Dir = Vector2f.ZERO;
        public bool SpeedOverride = false;
        public double Speed = 3;
        public bool TurnRound = true;

        public MoveBehavior() : base((uint) BattleRoleDef.eBehaviorType.Move)
        {
        }

        public override void OnBehaviorStart(BattleAvatar avatar)
        {
            // Facing changes only when TurnRound is on and a nonzero Dir is given; a zero Dir
            // keeps the avatar's current facing.
            if (TurnRound && Dir != Vector2f.ZERO)
            {
                avatar.Dir = Dir;
            }
        }

        public override void OnBehaviorRefresh(BattleAvatar avatar, BattleBehavior incomingBehavior)
        {
            this.Dir = (incomingBehavior as MoveBehavior).Dir;
            this.SpeedOverride = (incomingBehavior as MoveBehavior).SpeedOverride;
            this.Speed = (incomingBehavior as MoveBehavior).Speed;
            this.TurnRound = (incomingBehavior as MoveBehavior).TurnRound;
            this.OnBehaviorStart(avatar);
        }

        public override bool OnBehaviorActivity(BattleAvatar avatar, double time)
        {
            // A zero Dir means moving along the avatar's current facing.
            Vector2f dir = this.Dir == Vector2f.ZERO ? avatar.Dir : this.Dir;
            // Unless SpeedOverride is set, Speed is overwritten with the avatar's MoveSpeed every
            // frame.
            this.Speed = this.SpeedOverride ? this.Speed : avatar.Data[BattleRoleDef.eRoleProp.MoveSpeed];

            // Each frame's step is direction times speed times one frame, so Dir (1,0) at speed 3
            // moves 3 × SecondsPerFrame along x.
            avatar.Pos.AddLocal(dir * this.Speed * BattleDef.SecondsPerFrame);

            return true;
        }

        public override bool OnBehaviorInterrupt(BattleBehavior incomingBehavior)
        {
            return true;
        }
    }
}

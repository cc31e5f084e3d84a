/*
 * Dashes the caster toward a preset target. The end point lies DistanceOffset short of the target,
 * on the line from the caster to the target, and is sent with DashTime in a view-move event.
 */
namespace BattleSystem
{
    /// <summary>
    /// 位移技能
    /// </summary>
    public class DashSkill : IBattleSkill, IDirectivityAble
    {
        protected BattleAvatar directivityTarget;
        public BattleAvatar DirectivityTarget
        {
            get { return directivityTarget; }
            set { directivityTarget = value; }
        }

        public double DistanceOffset;//关于技能的位移  
        public double DashTime;  //前位移时间     

        public void Cast(BattleAvatar caster, ConfigurableBehavior skillDB)
        {
            //按路径长度移动
            Vector2f offsetVector = (directivityTarget.Pos - caster.Pos).NormalizeLocal();
            Vector2f desPos = directivityTarget.Pos - offsetVector * DistanceOffset;
            caster.DispatchEvent(BattleDef.eEvent.RoleViewMove,desPos, DashTime);
            // The target is cleared after each cast, so DirectivityTarget must be set again before
            // every Cast.
            directivityTarget = null;
        }
    }
}

/*
 * The cast only sends the caster a RoleViewBack event carrying BackTime, and applies nothing to
 * targets.
 */
namespace BattleSystem
{
    /// <summary>
    /// 后位移技能
    /// </summary>
    public class DashBackSkill : IBattleSkill, IDirectivityAble
    {
        protected BattleAvatar directivityTarget;
        public BattleAvatar DirectivityTarget
        {
            get { return directivityTarget; }
            set { directivityTarget = value; }
        }

        public double BackTime; //后位移时间

        public void Cast(BattleAvatar caster, ConfigurableBehavior skillDB)
        {
            //向后移动
            caster.DispatchEvent(BattleDef.eEvent.RoleViewBack, BackTime);
            // Cleared after each cast, so a target set beforehand counts for one cast only.
            directivityTarget = null;
        }
    }
}

/*
 * Passive skill behavior: on start it records the role's scene position mask, then casts each
 * listed skill with itself as the source.
 */
using System.Collections.Generic;

namespace BattleSystem {
    public class PassiveBehavior:ConfigurableBehavior {

        public List<IBattleSkill> Skills = new List<IBattleSkill>();
        public PassiveBehavior(uint id, uint level, uint passiveLevel,uint extraLv, SkillBehaviorConfig config) : base(id, level, passiveLevel,extraLv, config) {
            // Swapping DurationL here means the inherited start computes Duration from LevelVar
            // ZERO whenever Duration is 0.
            DurationL = LevelVar<double>.ZERO;
        }

        public override void OnBehaviorStart(BattleAvatar avatar)
        {
            base.OnBehaviorStart(avatar);
            // The avatar must be a BattleRole; otherwise role is null and the next line throws.
            BattleRole role = avatar as BattleRole;
            role.SkillPosMask = role.GetScenePosMask();

            foreach (var skill in Skills)
            {
              skill.Cast(avatar,this);
            }
        }

        public override bool OnBehaviorActivity(BattleAvatar avatar, double time)
        {
            base.OnBehaviorActivity(avatar,time);
            return false;
        }

        public override bool OnBehaviorInterrupt(BattleBehavior incomingBehavior)
        {
            base.OnBehaviorInterrupt(incomingBehavior);
            return true;
        }


    }
}

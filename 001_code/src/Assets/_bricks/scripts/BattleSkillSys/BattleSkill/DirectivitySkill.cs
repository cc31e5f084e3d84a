/*
 * Single-target skill. TargetCheck discards whatever candidates it is given and keeps only
 * DirectivityTarget, and Cast resets that target after the base cast.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    /// <summary>
    /// 指向性技能
    /// </summary>
    public class DirectivitySkill : BattleEffectSkill, IDirectivityAble
    {
        protected BattleAvatar directivityTarget;
        public BattleAvatar DirectivityTarget
        {
            get { return directivityTarget; }
            set { directivityTarget = value; }
        }

        public DirectivitySkill(uint level, uint passiveLevel,uint extraLv, ISkillData config)
            : base(level, passiveLevel, extraLv,config)
        {

        }


        protected override void TargetCheck(BattleAvatar caster, List<BattleAvatar> targets)
        {
            targets.Clear();

            // The list ends with exactly one entry, the current DirectivityTarget, even when that
            // is null.
            targets.Add(DirectivityTarget);
        }

        public override void Cast(BattleAvatar caster, ConfigurableBehavior skillDB)
        {
            base.Cast( caster, skillDB);
            // Cleared after the base cast, so each assignment serves one cast.
            directivityTarget = null;
        }
    }
}

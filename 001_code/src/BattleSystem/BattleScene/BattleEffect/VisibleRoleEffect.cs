/*
 * After an optional delay, sends a RoleVisible event carrying the configured show flag to chosen
 * roles. The roles can be the caster itself, own-faction roles matching one position mask, and
 * enemy roles matching another. Selection data comes from the config's VisibleRole sub-config.
 */
namespace BattleSystem
{
    using System.Collections.Generic;

    public class VisibleRoleEffect : ConfigurableEffect
    {
        public LevelVar<double> DelayTime = LevelVar<double>.ZERO;

        public VisibleRoleEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB) : base(id, level, passiveLevel, extraLv, config, skillDB)
        {
        }

        public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
        {
            base.OnEffectStart(target, data);
            // The delay is used as the trigger interval, so the first real pass waits for it.
            this.Interval = DelayTime.Get(this.Level, this.PassiveLevel, this.ExtraEffectLevel, caster.Data.FuseSkill);
        }

        public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
        {
            // While LastTriggerPassed is 0 and a delay is set, this returns true without doing
            // anything.
            if (LastTriggerPassed == 0 && Interval > 0)
                return true;

            VisibleRole visibleRole = Config.SubConfig as VisibleRole;
            List<BattleAvatar> targets = new List<BattleAvatar>();
            if (visibleRole.Self)
                targets.Add(Caster is DummyRole ? (Caster as DummyRole).RootCaster : Caster);

            if (visibleRole.MyFactions != BattleRoleDef.eRolePosType.None)
            {
                foreach (BattleRole avatar in Caster.Scene.RolesDic[Caster.Faction].Values)
                {
                    // The caster is skipped here; it is added only through the Self flag.
                    if (avatar == Caster)
                        continue;
                    if (((uint)visibleRole.MyFactions & avatar.Data.DB.PosTypeMask()) != 0)
                        targets.Add(avatar);
                }
            }
            if (visibleRole.EnemyFactions != BattleRoleDef.eRolePosType.None)
            {
                // Picks the opposing side: faction 0 reads side 1, and any other faction reads
                // side 0.
                foreach (BattleRole avatar in Caster.Scene.RolesDic[Caster.Faction != 0 ? 0 : 1].Values)
                {
                    if (((uint)visibleRole.EnemyFactions & avatar.Data.DB.PosTypeMask()) != 0)
                        targets.Add(avatar);
                }
            }
            for (int i = 0; i < targets.Count; i++)
                if (targets[i].Data[BattleRoleDef.eRoleProp.Hp] > 0 || (targets[i] as BattleRole).CheckEffectMark(16777216u))
                    targets[i].DispatchEvent(BattleDef.eEvent.RoleVisible, visibleRole.IsShow);
            // Returns false after a single dispatch pass.
            return false;
        }
    }
}

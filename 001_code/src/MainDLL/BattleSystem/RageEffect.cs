/*
 * Changes the target's Xp each time the effect triggers; the skill code treats Xp as rage. Start
 * resolves RageValue and RageFactor for the current levels. A trigger then does one of three
 * things: it zeroes Xp when Clear is set, it does nothing while the target has the Garner status,
 * or it adds the scaled RageValue, DirectAdd and a share of MaxXp, clamped from 0 to MaxXp. Each
 * trigger reports the effect as still running only when Duration is nonzero.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    //恢复怒气效果
    public class RageEffect : ConfigurableEffect
    {
        public LevelVar<int> RageValue = LevelVar<int>.ZERO;
        public long DirectAdd = 0;
        public bool ShowTips = false;
        public LevelVar<double> RageFactor = LevelVar<double>.ZERO;
        public bool SceneAdd = false;
        public bool Clear = false;
        private int rageValue;
        private double rageFactor;

        public RageEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config,
            ConfigurableBehavior skillDB) : base(id,
            level, passiveLevel, extraLv, config, skillDB)
        {
        }

        public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
        {
            base.OnEffectStart(target, data);

            this.rageValue = this.RageValue.Get(this.Level, this.PassiveLevel, this.ExtraEffectLevel, this.caster.Data.FuseSkill);
            this.rageFactor = this.RageFactor.Get(this.Level, this.PassiveLevel, this.ExtraEffectLevel, this.caster.Data.FuseSkill);
        }

        public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
        {
            if (this.Clear)
            {
                target.Data.Set(BattleRoleDef.eRoleProp.Xp, 0);
                return this.Duration != 0;
            }
            else if (target.StatusCheck((uint)BattleEffectDef.eEffectStatusMask.Garner))
            {
                return this.Duration != 0;
            }

            // The resolved RageValue is scaled by target.Data.GetSpecialProps(20, true) and
            // truncated to int.
            int rage = (int)(target.Data.GetSpecialProps(20, true) * this.rageValue);
            long directAdd = this.DirectAdd;

            long value = target.Data[BattleRoleDef.eRoleProp.Xp] + rage + directAdd;

            // With SceneAdd, the scene's per-camp config may scale both rage and DirectAdd by its
            // MaxXp entry, parsed as a double; faction 0 reads camp0Prop and any other faction
            // reads camp1Prop. An entry of "1.5" turns rage 20 and DirectAdd 10 into 30 and 15.
            if (this.SceneAdd)
            {
                Dictionary<string, string> campProps;

                if (target.Faction == 0)
                {
                    campProps = global::Config.@get<BattlePropAdditionalConfig>(target.Scene.DB.id).camp0Prop;
                }
                else
                {
                    campProps = global::Config.@get<BattlePropAdditionalConfig>(target.Scene.DB.id).camp1Prop;
                }

                if (campProps != null && campProps.ContainsKey(BattleRoleDef.eRoleProp.MaxXp.ToString()))
                {
                    rage =
                        (int)(double.Parse(campProps[BattleRoleDef.eRoleProp.MaxXp.ToString()]) * rage);
                    directAdd =
                        (int)(double.Parse(campProps[BattleRoleDef.eRoleProp.MaxXp.ToString()]) * directAdd);
                }

                value = target.Data[BattleRoleDef.eRoleProp.Xp] + rage + directAdd;
            }

            // The MaxXp share is added after the SceneAdd scaling and is not scaled: MaxXp 1000
            // with a factor of 0.1 adds 100.
            value += (int)(target.Data[BattleRoleDef.eRoleProp.MaxXp] * this.rageFactor);
            // Clamping then applies, so Xp 950 plus 100 plus a rage of 20 ends at 1000.
            value = System.Math.Min(System.Math.Max(0, value), target.Data[BattleRoleDef.eRoleProp.MaxXp]);

            target.Data.Set(BattleRoleDef.eRoleProp.Xp, value);
            if (this.ShowTips)
            {
                // The reported amount is rage plus DirectAdd after scaling, without the MaxXp
                // share or the clamp.
                target.DispatchEvent(BattleDef.eEvent.RoleRecover, target, -1, rage + directAdd);
            }

            return this.Duration != 0;
        }
    }
}

/*
 * Reads role display settings from the script's parameter element: a show flag, self and target
 * flags, two faction masks and a level-scaled delay. CreateInstance passes only the delay on to
 * the new VisibleRoleEffect, adding it to the instance's starting DelayTime. The other fields stay
 * as public data on this config.
 */
using System.Collections.Generic;
using System.Security;
using BattleSystem;
using Mono.Xml;

namespace BattleSystem
{
    /// <summary>
    /// 角色展示
    /// </summary>
    public class VisibleRole : BattleEffectConfig.EffectConfigs
    {
        public bool IsShow;
        public bool Self;
        public bool DamageTarget;
        /// <summary>
        /// Both faction fields are read with ReadEnumMask, so one value can combine several
        /// eRolePosType flags. They keep the enum's default when their tag is missing.
        /// </summary>
        public BattleRoleDef.eRolePosType MyFactions;
        public BattleRoleDef.eRolePosType EnemyFactions;
        public LevelVar<double> delayTime = LevelVar<double>.ZERO;

        public VisibleRole(HashSet<string> assets)
            : base(assets)
        {
            
        }

        public override void FromScript_mono(object script, bool passive)
        {
            var securityElement = (SecurityElement) script;
            var se = securityElement.SearchForChildByTag("脚本参数");

            foreach (SecurityElement child in se.Children)
            {
                switch (child.Tag)
                {
                    case "是否显示":
                        IsShow = child.ReadBool("value");
                        break;
                    case "自己":
                        Self = child.ReadBool("value");
                        break;
                    case "目标":
                        DamageTarget = child.ReadBool("value");
                        break;
                    case "我方阵营":
                        MyFactions = (BattleRoleDef.eRolePosType) child.ReadEnumMask("value",typeof(BattleRoleDef.eRolePosType));
                        break;
                    case "敌方阵营":
                        EnemyFactions = (BattleRoleDef.eRolePosType) child.ReadEnumMask("value",typeof(BattleRoleDef.eRolePosType));
                        break;
                    case "延迟时间":
                        // The passive flag is forwarded so the delay is read as a level-dependent
                        // value, as with the cooldown factor in CD.
                        delayTime = child.ReadDoubleLevel("value", passive);
                        break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv,
            ConfigurableBehavior skillDB)
        {
            var instance = new VisibleRoleEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);


            // Adding instead of assigning keeps any delay the effect already starts with.
            instance.DelayTime = instance.DelayTime.Add(delayTime);
            return instance;
        }
    }
}

/*
 * Holds the rage-change settings of a battle effect and hands them to each RageEffect it creates.
 * FromScript_mono reads a flat rage value, a percentage factor, a show-number flag and a scene
 * flag from the children of the script's "脚本参数" node. Tags it does not recognise are skipped, so
 * those settings keep their defaults. CreateInstance should run after parsing, because it adds the
 * two level values onto the new effect's own values and copies both flags across.
 */
using System.Collections.Generic;
using System.Security;

namespace BattleSystem
{
    /// <summary>
    /// 改变怒气策略
    /// 怒气（持续性）
    /// </summary>
    public class Rage : BattleEffectConfig.EffectConfigs
    {
        //加百分比的
        private LevelVar<double> _rageFactor;

        //加固定值的增加
        private LevelVar<int> _rageValue = new ConstantLevelVar<int>(0);

        /// <summary>
        /// Both flags stay false unless the script sets them.
        /// </summary>
        private bool showTips = false;

        //场景化额外加怒
        private bool _sceneAdd = false;

        //加百分比的
        public LevelVar<double> RageFactor
        {
            get { return _rageFactor; }
            private set { _rageFactor = value; }
        }

        //加固定值的增加
        public LevelVar<int> RageValue
        {
            get { return _rageValue; }
        }

        public bool ShowTips
        {
            get { return showTips; }
        }

        public bool SceneAdd
        {
            get { return _sceneAdd; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public Rage(HashSet<string> assets) : base(assets)
        {
            // The factor defaults to a constant 0, like _rageValue, so an omitted "百分比" tag adds
            // nothing in CreateInstance.
            RageFactor = new ConstantLevelVar<double>(0);
        }

        /// <summary>
        /// 演出型skill脚本
        /// </summary>
        /// <param name="script"></param>
        /// <param name="passive"></param>
        public override void FromScript_mono(object script, bool passive)
        {
            SecurityElement xml = (SecurityElement)script;
            SecurityElement child = xml.SearchForChildByTag("脚本参数");

            // A repeated tag overwrites the earlier value, so the last occurrence wins.
            foreach (SecurityElement item in child.Children)
            {
                switch (item.Tag)
                {
                    case "怒气值": //怒气值
                        // The passive flag is passed through to the level reader, so the same tag
                        // can be read differently for passive skills.
                        _rageValue = Mono.Xml.MonoXmlUtils.ReadIntLevel(item, "value", passive);
                        break;
                    case "百分比": //百分比
                        RageFactor = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(item, "value", passive);
                        break;
                    case "显示数字": //显示数字
                        showTips = Mono.Xml.MonoXmlUtils.ReadBool(item, "value");
                        break;
                    case "场景化": //场景化
                        _sceneAdd = Mono.Xml.MonoXmlUtils.ReadBool(item, "value");
                        break;
                }
            }
        }

        /// <summary>
        /// 创建演出实例
        /// </summary>
        /// <param name="effect">本Effect的Config</param>
        /// <param name="level">等级</param>
        /// <returns>RageEffect实例, 作为object</returns>
        public override object CreateInstance(
            BattleEffectConfig effect,
            uint level, uint passiveLevel, uint extraLv,
            ConfigurableBehavior skillDB)
        {
            RageEffect rage = new RageEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            // Add combines this config's value with the instance's existing value instead of
            // replacing it, and the result is assigned back.
            rage.RageValue = rage.RageValue.Add(RageValue);
            rage.ShowTips = ShowTips;
            rage.RageFactor = rage.RageFactor.Add(RageFactor);
            rage.SceneAdd = SceneAdd;
            return rage;
        }
    }
}

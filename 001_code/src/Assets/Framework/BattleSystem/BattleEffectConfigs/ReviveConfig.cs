/*
 * Collects level-scaled HP factors and Xp factors, plus a flag for keeping the old Xp, and appends
 * them onto a ReviveEffect. Each 血量 or 怒气 element adds one more factor rather than replacing, so
 * the lists keep document order and may hold several entries or none.
 */
using System.Collections.Generic;
using System.Security;
using Mono.Xml;


namespace BattleSystem
{
    public class Revive : BattleEffectConfig.EffectConfigs
    {

        public List<LevelVar<double>> HpFactor
        {
            get { return this._hpFactor; }
            private set { this._hpFactor = value; }
        }
        private List<LevelVar<double>> _hpFactor;

        public List<LevelVar<double>> XpFactor
        {
            get { return this._xpFactor; }
            private set { this._xpFactor = value; }
        } 
        private List<LevelVar<double>> _xpFactor;

        public bool UseOldXp
        {
            get { return this._useOldXp; }
            private set { this._useOldXp = value; }
        } 
        private bool _useOldXp;

        public Revive(HashSet<string> assets)
            : base(assets)
        {
            // The lists start empty, so CreateInstance can AddRange them even when the script has
            // no 血量 or 怒气 elements.
            HpFactor = new List<LevelVar<double>>();
            XpFactor = new List<LevelVar<double>>();
            UseOldXp = false;
        }

        public override void FromScript_mono(object script, bool passive)
        {
            var se = (SecurityElement)script;
            var parameter = se.SearchForChildByTag("脚本参数");
            foreach (SecurityElement ele in parameter.Children)
            {
                switch (ele.Tag)
                {
                    case "怒气":
                        XpFactor.Add(MonoXmlUtils.ReadDoubleLevel(ele, "value",passive));
                        break;
                    case "血量":
                        HpFactor.Add(MonoXmlUtils.ReadDoubleLevel(ele, "value", passive));
                        break;
                    case "怒气保留":
                        // UseOldXp keeps its false default unless a 怒气保留 element is present.
                        UseOldXp = MonoXmlUtils.ReadBool(ele, "value");
                        break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            var inst = new ReviveEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            // AddRange appends after anything the instance's lists already hold, keeping document
            // order.
            inst.XpFactor.AddRange(XpFactor);
            inst.HpFactor.AddRange(HpFactor);
            inst.UseOldXp = UseOldXp;
            return inst;
        }	
    }	
}

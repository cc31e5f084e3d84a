/*
 * Builds the property-buff list of an IdBuff from XML and copies it onto an IdBuffEffect, together
 * with the trigger ID and the follow and stack flags. Properties come in two forms. Each "buff"
 * element is one complete entry, while the 属性名称, 属性值 and 乘法加成 elements fill one shared entry that
 * is added after the loop.
 */
using System.Collections.Generic;
using System.Security;
using Mono.Xml;


namespace BattleSystem
{
    public class IdBuff : BattleEffectConfig.EffectConfigs
    {

        public List<IdBuffEffect.Propertys> AllPropertys
        {
            get { return this.allPropertys; }
        }
        private List<IdBuffEffect.Propertys> allPropertys = new List<IdBuffEffect.Propertys>();

        public uint TriggerId
        {
            get { return this._triggerId; }
            private set { this._triggerId = value; }
        }
        private uint _triggerId;

        public bool Follow
        {
            get { return this._follow; }
            private set { this._follow = value; }
        }
        private bool _follow;

        public bool CountAdd
        {
            get { return this._countAdd; }
            private set { this._countAdd = value; }
        } 
        private bool _countAdd;

        public IdBuff(HashSet<string> assets)
            : base(assets)
        {
            // Both flags stay false when the script omits 随动 or 层数叠加.
            Follow = false;
            CountAdd = false;
        }


        public override void FromScript_mono(object script, bool passive)
        {
            var se = (SecurityElement)script;
            var parameter = se.SearchForChildByTag("脚本参数");
            // needAdd becomes true only when 属性名称 is seen, so a value or multiplier given without
            // a name is dropped.
            bool needAdd = false;
            IdBuffEffect.Propertys single = new IdBuffEffect.Propertys();
            foreach (SecurityElement ele in parameter.Children)
            {
                switch (ele.Tag)
                {
                    case "属性名称":
                        single.Property = (BattleRoleDef.eRoleProp)ele.ReadEnum("value", typeof(BattleRoleDef.eRoleProp));
                        needAdd = true;
                        break;
                    case "属性值":
                        single.PropertyValue = ele.ReadDoubleLevel("value",passive);
                        break;
                    case "乘法加成":
                        single.MultBuff = ele.ReadBool("value");
                        break;
                    case "buff":
                        // Each buff element reads its propName, propValue and mult attributes and
                        // is appended at once, in document order.
                        IdBuffEffect.Propertys props = new IdBuffEffect.Propertys();
                        props.Property = (BattleRoleDef.eRoleProp)ele.ReadEnum("propName", typeof(BattleRoleDef.eRoleProp));
                        props.PropertyValue = ele.ReadDoubleLevel("propValue",passive);
                        props.MultBuff = ele.ReadBool("mult");
                        AllPropertys.Add(props);
                        break;
                    case "触发Id":
                        TriggerId = ele.ReadUint("value");
                        break;
                    case "随动":
                        Follow = ele.ReadBool("value");
                        break;
                    case "层数叠加":
                        CountAdd = ele.ReadBool("value");
                        break;
                }
            }
            // The shared entry goes in after all buff entries, so it is always last. For example,
            // two buff elements plus a 属性名称 give a list of three, with the shared entry at index
            // 2.
            if (needAdd)
            {
                AllPropertys.Add(single);
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            var inst = new IdBuffEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            inst.TriggerId = TriggerId;
            // Appends after whatever the instance's list already holds.
            inst.AllPropertys.AddRange(AllPropertys);
            // The status mask is copied from the owning effect config rather than built from a
            // fixed status bit.
            inst.EffectStatusMask = effect.EffectStatusMask;
            inst.Follow = Follow;
            inst.CountAdd = CountAdd;
            return inst;
        }
    }	
}

/*
 * Holds a list of effect configs, a relation type, a level-scaled radius, a position mask and a
 * level-scaled maximum count, read from XML and copied onto a RoleOverlayEffect. Values the script
 * leaves out keep the constructor defaults. Radius is the only value turned into a concrete result
 * per instance; the others are passed on as LevelVars or plain values.
 */
using System.Collections.Generic;
using System.Security;
using Mono.Xml;


namespace BattleSystem
{
    public class RoleOverlay : BattleEffectConfig.EffectConfigs
    {

        public LevelVar<int> MaxCount
        {
            get { return this._maxCount; }
            private set { this._maxCount = value; }
        }
        private LevelVar<int> _maxCount;

        public BattleRoleDef.eRoleRelationType RelationType
        {
            get { return this._relationType; }
            protected set { this._relationType = value; }
        }
        private BattleRoleDef.eRoleRelationType _relationType;

        public LevelVar<double> Radius
        {
            get { return this._radius; }
            protected set { this._radius = value; }
        }
        private LevelVar<double> _radius;

        public uint PosMask
        {
            get { return this._posMask; }
            protected set { this._posMask = value; }
        }
        private uint _posMask;



        private readonly List<BattleEffectConfig> effects = new List<BattleEffectConfig>();

        public List<BattleEffectConfig> Effects
        {
            get { return effects; }
        }

        public RoleOverlay(HashSet<string> assets)
            : base(assets)
        {
            // Defaults are relation All, radius zero, a constant maximum of 100 and a position
            // mask with all 32 bits set.
            RelationType = BattleRoleDef.eRoleRelationType.All;
            Radius = LevelVar<double>.ZERO;
            MaxCount = new ConstantLevelVar<int>(100);
            PosMask = uint.MaxValue;
        }

        public override void FromScript_mono(object script, bool passive)
        {
            var se = (SecurityElement)script;
            var parameter = se.SearchForChildByTag("脚本参数");
            foreach (SecurityElement ele in parameter.Children)
            {
                switch (ele.Tag)
                {
                    // Each child ID is loaded through ConfigManager and appended, as passive if
                    // either the ID's flag or this config's passive argument says so.
                    case "指定ID":
                        foreach (SecurityElement node in ele.Children)
                        {
                            bool passiveLevel;
                            bool extraLevel;
                            var id = MonoXmlUtils.ReadID(node, "id", out passiveLevel, out extraLevel);
                            Effects.Add(ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, id, assets,0, passiveLevel ? true : passive) as BattleEffectConfig);
                        }
                        break;
                    case "半径范围":
                        Radius = MonoXmlUtils.ReadDoubleLevel(ele, "value", passive);
                        break;
                    case "阵营类型":
                        RelationType = (BattleRoleDef.eRoleRelationType)ele.ReadEnum("value",typeof(BattleRoleDef.eRoleRelationType));
                        break;
                    case "最大层数":
                        MaxCount = MonoXmlUtils.ReadIntLevel(ele, "value", passive);
                        break;
                    case "站位限定":
                        // A 站位限定 element replaces the all-bits default with only the listed
                        // eRolePosType flags.
                        PosMask = ele.ReadEnumMask("value", typeof(BattleRoleDef.eRolePosType));
                        break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            var inst = new RoleOverlayEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            inst.Effects.AddRange(Effects);
            inst.RelationType = RelationType;
            // Radius is resolved here with the creation level, passive level and extra level, and
            // the instance receives the result instead of the LevelVar.
            inst.Radius = Radius.Get(level, passiveLevel, extraLv);
            // MaxCount is combined with the instance's own value via Add. With no 最大层数 element,
            // the constant 100 is what gets added.
            inst.MaxCount = inst.MaxCount.Add(MaxCount);
            inst.PosMask = PosMask;
            return inst;
        }	
    }	
}

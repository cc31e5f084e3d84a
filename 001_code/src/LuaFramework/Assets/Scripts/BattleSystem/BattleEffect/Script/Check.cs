using System;
using System.Collections.Generic;
using System.Security;

namespace BattleSystem
{
    /// <summary>
    /// This is a BE for conditional checks. It holds references to other BEs to apply them only if certain situations are met.
    /// </summary>
    public class Check : BattleEffectConfig.EffectConfigs
    {
        /// <summary>
        /// UInt that denotes which battle roles this BE can be added to, in regards to role's unit status.
        /// </summary>
        public UInt32 AppointStatusMask => _appointStatusMask;

        /// <summary>
        /// A list of references to other BEs that can be added to the target, if this BE returns true.
        /// </summary>
        public List<BattleEffectConfig> Effects => _effects;

        /// <summary>
        /// UInt that denotes which battle roles this BE can be added to, in regards to role's sex
        /// a.k.a. _sexMask.
        /// </summary>
        public UInt32 SexMask => _sexMask;
        
        /// <summary>
        /// UInt that denotes which battle roles this BE can be added to, depending on whether the target
        /// is standing on a specific position or not
        /// a.k.a posMask.
        /// </summary>
        public UInt32 PosMask => posMask;

        /// <summary>
        /// An enum that denotes what team/relation the target has to have;
        /// e.g. if caster is an enemy and relation is friend, that check will fail.
        /// </summary>
        public BattleRoleDef.eRoleRelationType RelationMask => _relationMask;

        /// <summary>
        /// UInt variable that denotes which battle roles this BE can be added to, depending on
        /// what attack the target is currently using
        /// a.k.a. _atkTypeMask
        /// </summary>
        public UInt32 AtkTypeMask => _atkTypeMask;
        
        /// <summary>
        /// An enum that denotes what team/relation the target has to have;
        /// e.g. if caster is an enemy and relation is friend, that check will fail.
        /// </summary>
        private BattleRoleDef.eRoleRelationType _relationMask;

        //精华，应该能否影响的状态
        private UInt32 _appointStatusMask = 0;

        /// <summary>
        /// A list of references to other BEs that can be added to the target, if this BE returns true.
        /// </summary>
        private readonly List<BattleEffectConfig> _effects =
            new List<BattleEffectConfig>();
		
        //精华，可指定性别
        private UInt32 _sexMask = 0xFFFFFFFF;
        /// <summary>
        /// All bits are set by default, so no position bit is excluded until 站位限定 narrows it. The
        /// sex and attack-type masks follow the same rule.
        /// </summary>
        private UInt32 posMask = 0xFFFFFFFF;
        private UInt32 _atkTypeMask = 0xFFFFFFFF;
        
        /// <summary>
        /// A list of references to other BEs that can be added to the target, if this BE returns false.
        /// </summary>
        private readonly List<BattleEffectConfig> _loseEffects =
            new List<BattleEffectConfig>();

        /// <summary>
        /// A list of references to other BEs that can be added to the target, if this BE returns false.
        /// </summary>
        public List<BattleEffectConfig> LoseEffects => _loseEffects;
        
        /// <summary>
        /// The asset set goes to the base class and is also passed to every ConfigManager lookup
        /// for the referenced effects below.
        /// </summary>
        public Check(HashSet<string> assets) : base(assets) { }

        /// <summary>
        /// This method gets the script for this Battle Effect and reads it for multiple variables.
        /// </summary>
        /// <param name="script">The scripting file for this Battle Effect, type object.</param>
        /// <param name="passive">Boolean variable that tells if the skill is passive or not.</param>
        public override void FromScript_mono(object script, bool passive)
        {
            // The script must be a SecurityElement holding a 脚本参数 child that itself has children;
            // otherwise the cast or the loop throws.
            SecurityElement xml = (SecurityElement) script;//System.Security.SecurityElement
            SecurityElement child = xml.SearchForChildByTag("脚本参数");

            foreach (SecurityElement item in child.Children)
            {
                // Unknown tags are skipped. A repeated mask tag overwrites the earlier value,
                // while repeated ID tags keep appending.
                switch (item.Tag)
                {
                    case "指定ID": //指定ID
                        foreach (SecurityElement key in item.Children)
                        {
                            // The passive flag handed to Get is true when either the id reports it
                            // or the caller passed passive.
                            uint id =
                                Mono.Xml.MonoXmlUtils.ReadID(key, "id", out bool passiveLevel, out bool extraLevel);
                            Effects.Add(ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, id,
                                assets, 0, passiveLevel || passive, true) as BattleEffectConfig);
                        }
                        break;
                    // Filled exactly like 指定ID, but into LoseEffects, the list meant for a failed
                    // check.
                    case "失败ID":
                        foreach (SecurityElement key in item.Children)
                        {
                            uint id =
                                Mono.Xml.MonoXmlUtils.ReadID(key, "id", out bool passiveLevel, out bool extraLevel);
                            LoseEffects.Add(ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, id,
                                assets, 0, passiveLevel || passive, true) as BattleEffectConfig);
                        }
                        break;
                    // Replaces the default of 0 with a mask read against eRoleStatus.
                    case "指定状态": //指定状态
                        _appointStatusMask =
                            Mono.Xml.MonoXmlUtils.ReadEnumMask(item, "value",
                            typeof(BattleRole.eRoleStatus));
                        break;
                    case "指定性别": //指定性别
                        _sexMask =
                            Mono.Xml.MonoXmlUtils.ReadEnumMask(item, "value",
                            typeof(BattleRoleDef.eRoleSexType));
                        break;
                    case "攻击类型": //攻击类型
                        _atkTypeMask =
                            Mono.Xml.MonoXmlUtils.ReadEnumMask(item, "value",
                            typeof(BattleRoleDef.eRoleAtkType));
                        break;
                    case "站位限定": //站位限定
                        posMask =
                            Mono.Xml.MonoXmlUtils.ReadEnumMask(item, "value",
                            typeof(BattleRoleDef.eRolePosType));
                        break;
                    // Read as one enum value, not a mask. Without this tag the field keeps the
                    // enum's zero value, whereas Halo starts from All.
                    case "阵营类型": //阵营类型
                        _relationMask =
                            (BattleRoleDef.eRoleRelationType)
                            Mono.Xml.MonoXmlUtils.ReadEnum(item, "value",
                            typeof(BattleRoleDef.eRoleRelationType));
                        break;
                }
            }
        }

        /// <summary>
        /// Instantiates a new CheckEffect.
        /// </summary>
        /// <param name="effect">Reference to this BE's BattleEffectConfig.</param>
        /// <param name="level">Current level of the skill, type uint.</param>
        /// <param name="passiveLevel">Current passive skill level, type uint.</param>
        /// <param name="extraLv">Current level of the item being equipped, type uint.</param>
        /// <param name="skillDB">This role's BehaviorTree - for checking skill related conditions, e.g. combo level.</param>
        /// <returns>New CheckEffect instance as an object.</returns>
        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv,
            ConfigurableBehavior skillDB)
        {
            // Every call builds a fresh CheckEffect. The masks and relation are value copies, so
            // later changes to this config do not reach existing instances.
            CheckEffect check = new CheckEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB)
            {
                ExistMasks = AppointStatusMask,//Set the ask so that this BE can be added only to roles with the right state.
                relations = RelationMask,//Set the relation so that this BE can be added to either ally or enemy.
                SexMask = SexMask,
                PosMask = PosMask,
                AtkMask= AtkTypeMask
            };
            // AddRange copies the references into the instance's own lists, so adding to one
            // instance's list leaves this config untouched. The BattleEffectConfig objects
            // themselves stay shared.
            check.Effects.AddRange(Effects);
            check.LoseEffects.AddRange(LoseEffects);
            return check;
        }
    }
}

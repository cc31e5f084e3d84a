/*
 * Holds one battle role's settings as public fields on a ConfigData subclass, and decodes the
 * integer codes packed in Types into role enums. Five read-only properties each read one fixed
 * slot of Types and pass it through a private static switch that maps codes to enum values, with a
 * fallback for unknown codes. PosTypeMask builds on RolePosType. Nothing is cached, so every
 * property access reads Types again and any change to the array shows at once.
 */
using System;
using System.Collections.Generic;

namespace BattleSystem
{
    public class BattleRoleConfig : ConfigData
    {
        public string id;
        public string name;
        public int[] Types;
        public int[] AutoSkillOrder;
        public string AI;
        public Dictionary<string, string> AIArgs;
        public string LogicScript;
        public string ViewScript;
        public double[] PointOffsetBulletCreate;
        public double[] PointOffsetBulletHit; 
        public double[] PointOffsetHead;
        public double gravitValue;
        public double[] PosOffset;
        public bool IsLookEnemy;

        /// <summary>
        /// Slot layout of Types: 0 is sex, 1 is flag, 2 is unit type, 3 is position type, 4 is
        /// attack type. Types must therefore hold at least five elements, or these getters throw
        /// IndexOutOfRangeException; a null Types throws NullReferenceException.
        /// </summary>
        public BattleRoleDef.eRoleUnitType RoleUnitType { get { return parseUnitType(Types[2]); } }
        public BattleRoleDef.eRolePosType RolePosType { get { return parsePosType(Types[3]); } }
        public int RoleFlagType { get { return Types[1]; } }
        public BattleRoleDef.eRoleSexType RoleSexType { get { return parseSexType(Types[0]); } }
        public BattleRoleDef.eRoleAtkType RoleAtkType { get { return parseAtkType(Types[4]); } }
        //位置类型解析
        private static BattleRoleDef.eRolePosType parsePosType(int value)
        {
            // Codes 1 to 8 map in order; any other code, including 0 or a negative value, falls
            // back to Near, the same result as code 1.
            switch (value) {
                case 1:
                    return BattleRoleDef.eRolePosType.Near;
                case 2:
                    return BattleRoleDef.eRolePosType.Middle;
                case 3:
                    return BattleRoleDef.eRolePosType.Far;
                case 4:
                    return BattleRoleDef.eRolePosType.Gurad;
                case 5:
                    return BattleRoleDef.eRolePosType.NearNpc;
                case 6:
                    return BattleRoleDef.eRolePosType.MiddleNpc;
                case 7:
                    return BattleRoleDef.eRolePosType.FarNpc;
                case 8:
                    return BattleRoleDef.eRolePosType.Dragon;
                default:
                    return BattleRoleDef.eRolePosType.Near;

            }
        }

        private static BattleRoleDef.eRoleUnitType parseUnitType(int value)
        {
            // Codes 1 to 6 map in order; any unknown code is read as HeroRole, so a bad value is
            // indistinguishable from 1.
            switch (value)
            {
                case 1:
                    return BattleRoleDef.eRoleUnitType.HeroRole;
                case 2:
                    return BattleRoleDef.eRoleUnitType.Enemy;
                case 3:
                    return BattleRoleDef.eRoleUnitType.BOSS;
                case 4:
                    return BattleRoleDef.eRoleUnitType.Building;
                case 5:
                    return BattleRoleDef.eRoleUnitType.Summonm;
                case 6:
                    return BattleRoleDef.eRoleUnitType.RangedBuilding;
                default:
                    return BattleRoleDef.eRoleUnitType.HeroRole;
            }

        }

        private static BattleRoleDef.eRoleSexType parseSexType(int value)
        {
            // Code 3 and every unlisted code both give NoNoNoNo, so only 1 and 2 select a specific
            // sex.
            switch (value){
                case 1:
                    return BattleRoleDef.eRoleSexType.Boy;
                case 2:
                    return BattleRoleDef.eRoleSexType.Girl;
                case 3:
                    return BattleRoleDef.eRoleSexType.NoNoNoNo;
                default:
                    return BattleRoleDef.eRoleSexType.NoNoNoNo;
            }
        }

        private static BattleRoleDef.eRoleAtkType parseAtkType(int value)
        {
            // Only 2 selects Magic; 1 and any other code give Physical.
            switch (value)
            {
                case 1:
                    return BattleRoleDef.eRoleAtkType.Physical;
                case 2:
                    return BattleRoleDef.eRoleAtkType.Magic;
                default:
                    return BattleRoleDef.eRoleAtkType.Physical;
            }
        }

        /// <summary>
        /// Folds the NPC position kinds onto their base kinds before casting to UInt32, so NPC and
        /// non-NPC roles at the same range produce the same value. For example, Types[3] = 6 parses
        /// to MiddleNpc and returns the value of Middle. Guard and Dragon pass through unchanged.
        /// </summary>
        public UInt32 PosTypeMask()
        {
            if(RolePosType == BattleRoleDef.eRolePosType.NearNpc )
            {
                return (UInt32)BattleRoleDef.eRolePosType.Near;
            }else if (RolePosType == BattleRoleDef.eRolePosType.MiddleNpc)
            {
                return (UInt32)BattleRoleDef.eRolePosType.Middle;
            }else if (RolePosType == BattleRoleDef.eRolePosType.FarNpc)
            {
                return (UInt32)BattleRoleDef.eRolePosType.Far;
            }
            return (UInt32)this.RolePosType;
        }
        public double CollisionSquared = 1.21f;
        public double CollisionWeight = 2.0f;
    }
}

/*
 * Summon config record derived from ConfigData. It holds identity strings, double and string
 * arrays, two collision values with defaults, and a block of string-keyed dictionaries of string
 * arrays. It holds data only, and the using directive supplies Dictionary.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    public class BattleSummonConfig : ConfigData
    {
        public string id;
        public string name;
        public string roleId;
        public double[] lifeTime;
        public double masterHpDeath;
        public double scale;
        public string[] effectBirth;
        public string[] effectDeath;
        public string[] skills;
        /// <summary>
        /// The f suffix makes 1.21 a float literal that is widened to double, so the stored default
        /// is about 1.2100000381 rather than exactly 1.21. The 1f below widens exactly to 1.0.
        /// </summary>
        public double CollisionSquared = 1.21f;
        public double CollisionWeight = 1f;

        /// <summary>
        /// God through HurtTime are 32 dictionaries from string keys to string arrays. None has an
        /// initializer here, so each stays null until assigned, and a lookup on an unassigned one
        /// throws NullReferenceException.
        /// </summary>
        public Dictionary<string, string[]> God;
        public Dictionary<string, string[]> ResistForce;
        public Dictionary<string, string[]> ResistCrit;
        public Dictionary<string, string[]> Attack;
        public Dictionary<string, string[]> PAttackStrength;
        public Dictionary<string, string[]> MAttackStrength;
        public Dictionary<string, string[]> PArmor;
        public Dictionary<string, string[]> MArmor;
        public Dictionary<string, string[]> PPiercing;
        public Dictionary<string, string[]> MPiercing;
        public Dictionary<string, string[]> Hit;
        public Dictionary<string, string[]> Dodge;
        public Dictionary<string, string[]> Block;
        public Dictionary<string, string[]> BreakHit;
        public Dictionary<string, string[]> Crit;
        public Dictionary<string, string[]> CritHurt;
        public Dictionary<string, string[]> HealAdd;
        public Dictionary<string, string[]> BeHealAdd;
        public Dictionary<string, string[]> Blood;
        public Dictionary<string, string[]> BePHurtAttackAdd;
        public Dictionary<string, string[]> BeMHurtAttackAdd;
        public Dictionary<string, string[]> PHurtAdd;
        public Dictionary<string, string[]> MHurtAdd;
        public Dictionary<string, string[]> RecoverHp;
        public Dictionary<string, string[]> RecoverXp;
        public Dictionary<string, string[]> MaxHp;
        public Dictionary<string, string[]> Hp;
        public Dictionary<string, string[]> MaxXp;
        public Dictionary<string, string[]> Xp;
        public Dictionary<string, string[]> MoveSpeed;
        public Dictionary<string, string[]> Hate;
        public Dictionary<string, string[]> HurtTime;
    }
}

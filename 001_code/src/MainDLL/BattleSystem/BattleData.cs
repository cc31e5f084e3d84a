/*
 * Holds battle values keyed by the members of an enum type, with a double array sized to that
 * enum's member count. AutoDataDefine is an abstract base that keeps its dependency objects and a
 * cache array with one slot per dependency, and subclasses compute a value from dependency values.
 * The setters and Revert do nothing, and GetValue and Modify return 0, so every read, including
 * through the indexer, yields 0, and every Modify returns id 0.
 */
using System;
using System.Collections.Generic;

namespace BattleSystem
{
    public partial class BattleData
    {
        public abstract class AutoDataDefine
        {
            private double[] valuesCache;

            public double[] ValuesCache
            {
                get { return valuesCache; }
            }

            private List<object> dependency = new List<object>();

            /// <summary>
            /// The cache gets one slot per dependency passed, so three dependencies give a
            /// three-element cache and none gives an empty one.
            /// </summary>
            public AutoDataDefine(params object[] dependency)
            {
                this.dependency.AddRange(dependency);
                valuesCache = new double[dependency.Length];
            }

            public abstract double GetDataValue(double[] dependencyValues);
        }

        public class ModifyOperation { }

        private double[] values;
        private Type eType;


        protected BattleData(Type eType)
        {
            // A null eType throws NullReferenceException here before the enum check runs.
            if (!eType.IsEnum)
            {
                throw new ArgumentException("eType must be an enum!");
            }

            this.eType = eType;
            // The array gets one element per value that Enum.GetValues reports for the type.
            this.values = new double[Enum.GetValues(eType).Length];
        }

        public void SetValue(object e, double value)
        {
        }

        public void SetValue(object e, AutoDataDefine dataDefine)
        {
        }

        public double GetValue(object e)
        {
            return 0;
        }

        public double this[object e]
        {
            get { return this.GetValue(e); }
            set { this.SetValue(e, value); }
        }

        public ulong Modify(BattleData.ModifyOperation modify)
        {
            return 0;
        }

        public void Revert(ulong modifyID)
        {
        }
    }
}

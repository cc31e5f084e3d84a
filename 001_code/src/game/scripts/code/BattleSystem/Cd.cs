/*
 * Tracks the remaining cooldown seconds per behavior ID for one role. SetCd starts or overwrites a
 * cooldown and GetCd reads it. Update, called from the owning role's Update, counts every entry
 * down by one frame and clamps it at 0. Entries are never removed, so a finished cooldown stays
 * stored as 0.
 */
using System;
namespace BattleSystem {
    public class CdManager {

        //战斗CD
        private FastIterationDictionary<uint, CDInfo> behaviorCDMap = new FastIterationDictionary<uint, CDInfo>();

        private class CDInfo {
            public double CD;

            public CDInfo(double cd) {
                this.CD = cd;
            }
            public void Set(double cd) {
                this.CD = cd;
            }
        }

        /// <summary>
        /// The role argument is not stored.
        /// </summary>
        public CdManager(BattleRole role) {

        }

        public void SetCd(uint id, double cd) {
            CDInfo info = null;
            if (behaviorCDMap.TryGetValue(id, out info)) {
                info.CD = cd;
            } else {
                behaviorCDMap.Add(id, new CDInfo(cd));
            }
        }

        /// <summary>
        /// A missing ID, or any read while Pause is true, returns 0, which callers treat as ready.
        /// </summary>
        public double GetCd(uint id, bool Pause = false) {
            CDInfo info = null;
            if (behaviorCDMap.TryGetValue(id, out info) && !Pause) {
                return info.CD;
            }
            else {
                return 0;
            }
        }

        public void Update() {

            behaviorCDMap.Foreach(
              (uint key, CDInfo info) => { 
                if (info.CD != 0) {
                    info.CD -= BattleDef.SecondsPerFrame;
                    info.CD = Math.Max(0d, info.CD);
                }
            
                return true;
            });
        
        }

    }

}

/*
 * Implements a weighted, condition-driven decision picker. Update polls the named status checkers,
 * stores each boolean result and marks the status set as changed when any result flips. DoDecision
 * rebuilds the list of decisions whose conditions hold only if something changed. It then picks
 * one at random in proportion to its weight adjusted by skew times SkewBalance and calls that
 * decision's listeners, or the default listeners when nothing is picked. Callers therefore
 * register checkers and decisions before adding listeners, and call Update before DoDecision so
 * that picks see current statuses.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    public class AI
    {

        public const string AID_DEFAULT = "AID_Default";
        public delegate void DecisionDoneCallBack();

        /// <summary>
        /// A condition holds when all its Positive statuses are true and all its Negative statuses
        /// are false; a decision can carry several conditions and matches if any one of them holds.
        /// </summary>
        public class AICondition
        {
            public List<string> Positive
            {
                get { return positive; }
            }

            private List<string> positive = new List<string>();

            public List<string> Negative
            {
                get { return negative; }
            }

            private List<string> negative = new List<string>();
        }

        public interface IStatusChecker
        {
            bool Check();
        }

        #region Data
        /// <summary>
        /// result holds the latest checker outcome after inverse is applied, and it starts false.
        /// </summary>
        protected class StatusCheckerInfo
        {
            public IStatusChecker checker;
            public bool inverse;
            public string status;
            public bool result;

            public StatusCheckerInfo(string status, IStatusChecker checker, bool inverse)
            {
                this.status = status;
                this.checker = checker;
                this.inverse = inverse;
            }
        }

        protected class DecisionInfo
        {
            public string decision;
            public List<AICondition> conditions = new List<AICondition>();
            public double weight;
            public double skew;
            public List<DecisionDoneCallBack> listeners = new List<DecisionDoneCallBack>();
        }


        /// <summary>
        /// Holds only the listeners that run when no decision is picked; it is never added to
        /// decisions, so it is never matched.
        /// </summary>
        protected DecisionInfo defaultDecision = new DecisionInfo();

        protected Dictionary<string, DecisionInfo> decisions = new Dictionary<string, DecisionInfo>();
        protected Dictionary<string, StatusCheckerInfo> statusCheckers = new Dictionary<string, StatusCheckerInfo>();
        /// <summary>
        /// Keys of the decisions whose conditions held at the last rebuild, reused until
        /// statusChanged is set again.
        /// </summary>
        private List<string> decisionCache = new List<string>();
        /// <summary>
        /// Starts true so that the first DoDecision builds the cache.
        /// </summary>
        private bool statusChanged = true;

        #endregion

        private System.Random rand = new System.Random();

        #region Public Function

        protected virtual double randomNum
        {
            get { return rand.NextDouble(); }
        }

        /// <summary>
        /// Multiplier on each decision's skew during weighing; it is 0 by default, so skews have no
        /// effect until SetSkewBalance is called.
        /// </summary>
        protected double skewBalance;
        protected string decision;

        public bool StatusChanged
        {
            get { return statusChanged; }
        }

        public string Decision
        {
            get { return decision; }
        }

        public double SkewBalance
        {
            get { return skewBalance; }
        }

        public virtual void Update()
        {
            foreach (StatusCheckerInfo statusInfo in statusCheckers.Values)
            {
                bool inverse = statusInfo.inverse;
                IStatusChecker checker = statusInfo.checker;
                bool hasStatus = checker.Check();
                SetStatus(statusInfo, inverse ? !hasStatus : hasStatus);
            }
        }

        /// <summary>
        /// The flag is only ever raised here, never lowered, so one flip during an Update keeps it
        /// set until getDecision rebuilds the cache.
        /// </summary>
        private bool SetStatus(StatusCheckerInfo statusInfo, bool isActive)
        {
            statusChanged = statusInfo.result != isActive || statusChanged;
            statusInfo.result = isActive;
            return statusChanged;
        }

        /// <summary>
        /// Replaces any checker under the same name; passing null just removes it, after which
        /// positive conditions on that status fail and negative ones pass.
        /// </summary>
        public void SetStatusChecker(string status, IStatusChecker checker, bool inverse = false)
        {
            statusCheckers.Remove(status);
            if (checker != null)
            {
                statusCheckers.Add(status, new StatusCheckerInfo(status, checker, inverse));
            }
        }

        /// <summary>
        /// AID_DEFAULT is reserved and ignored, and a duplicate key throws from Dictionary.Add.
        /// Setting statusChanged makes the next pick consider the new decision.
        /// </summary>
        public void AddDecisions(string decision, double weight, double skew, params AICondition[] conditions)
        {
            if (decision == AID_DEFAULT) return;
            DecisionInfo info = new DecisionInfo();
            info.decision = decision;
            info.conditions.AddRange(conditions);
            info.weight = weight;
            info.skew = skew;
            decisions.Add(decision, info);
            statusChanged = true;
        }

        /// <summary>
        /// Removes the key from the cache directly, so the removal takes effect without waiting for
        /// a status change.
        /// </summary>
        public void removeDecisions(string decision)
        {
            decisions.Remove(decision);
            decisionCache.Remove(decision);
        }

        #endregion


        #region Decision


        /// <summary>
        /// Listeners for a name that has not yet been added through AddDecisions are silently
        /// dropped.
        /// </summary>
        public void AddDecisionListeners(string decision, params DecisionDoneCallBack[] listeners)
        {
            if (decision == AID_DEFAULT)
            {
                defaultDecision.listeners.AddRange(listeners);
            }
            else
            {
                DecisionInfo info = null;
                if (decisions.TryGetValue(decision, out info))
                {
                    info.listeners.AddRange(listeners);
                }
            }
        }

        public void removeDecisionListener(string decision, DecisionDoneCallBack listener)
        {
            if (decision == AID_DEFAULT)
            {
                defaultDecision.listeners.Remove(listener);
            }
            else
            {
                DecisionInfo info = null;
                if (decisions.TryGetValue(decision, out info))
                {
                    info.listeners.Remove(listener);
                }
            }
        }

        public void SetSkewBalance(double balance)
        {
            skewBalance = balance;
        }


        /// <summary>
        /// Listeners run before decision is updated, so inside a listener the Decision property
        /// still shows the previous pick.
        /// </summary>
        public virtual string DoDecision()
        {
            DecisionInfo info = getDecision();
            if (info != null)
            {
                foreach (DecisionDoneCallBack listener in info.listeners)
                {
                    listener();
                }

                decision = info.decision;
            }
            else
            {
                foreach (DecisionDoneCallBack listener in defaultDecision.listeners)
                {
                    listener();
                }
                decision = AID_DEFAULT;
            }
            return decision;
        }

        private DecisionInfo getDecision()
        {
            // 调整状态缓存
            if (statusChanged)
            {
                decisionCache.Clear();
                // A decision with no conditions never enters the cache, and the break keeps a
                // decision from being added twice when several of its conditions hold.
                foreach (DecisionInfo decision in decisions.Values)
                {
                    foreach (AICondition condition in decision.conditions)
                    {
                        if (matchCondition(statusCheckers, condition))
                        {
                            decisionCache.Add(decision.decision);
                            break;
                        }
                    }
                }
                statusChanged = false;
            }

            // 根据权重概率做决策
            return calculateWeight(decisionCache);
        }

        /// <summary>
        /// 符合条件 当所有postive状态都为真，所有negative状态都为假
        /// </summary>
        private bool matchCondition(Dictionary<string, StatusCheckerInfo> status, AICondition condition)
        {
            string statusType = null;
            StatusCheckerInfo statusInfo = null;

            foreach (var positive in condition.Positive)
            {
                statusType = positive;
                statusInfo = null;
                // An unregistered positive status fails the condition.
                if (!status.TryGetValue(statusType, out statusInfo) || !statusInfo.result)
                {
                    return false;
                }
            }

            foreach (var negative in condition.Negative)
            {
                statusType = negative;
                statusInfo = null;
                // An unregistered negative status counts as false and passes.
                if (status.TryGetValue(statusType, out statusInfo) && statusInfo.result)
                {
                    return false;
                }
            }

            return true;
        }

        private Stack<double> weightCache = new Stack<double>();

        private DecisionInfo calculateWeight(List<string> decisionCache)
        {
            double total = 0f;
            double weight = 0f;
            double randomNum = 0f;
            int index = 0;
            DecisionInfo info = null;

            if (decisionCache.Count == 0)
            {
                return null;
            }
            else
            {
                // A single candidate is returned directly, whatever its weight or skew.
                if (decisionCache.Count > 1)
                {
                    weightCache.Clear();
                    // 缓存数据 附加初始值 方便随机时回退
                    weightCache.Push(0f);

                    for (; index < decisionCache.Count; index++)
                    {
                        info = decisions[decisionCache[index]];
                        // A raw weight of exactly 0 short-circuits the draw: the first such
                        // candidate in cache order wins outright.
                        if (info.weight == 0f)
                        {
                            return info;
                        }
                        // The skewed weight is clamped at 0, so a clamped decision stays in the
                        // pool but adds no span and can never be drawn.
                        weight = System.Math.Max(info.weight + info.skew * skewBalance, 0);
                        total += weight;
                        weightCache.Push(total);
                    }

                    // When every effective weight is 0 nothing is picked, and DoDecision falls
                    // back to the default listeners.
                    if (total == 0f)
                    {
                        return null;
                    }

                    // The this. prefix reaches the virtual randomNum property, because a local
                    // variable of the same name shadows it; the draw lies in [0, total).
                    randomNum = this.randomNum * total;

                    // Pops cumulative totals until one is at or below the draw. With weights 1, 5
                    // and 10 the stack holds 0, 1, 6 and 16; for a draw of 8, popping 16 moves
                    // index from 3 to 2, then 6 is not above 8, so decision 2 is returned.
                    while (weightCache.Pop() > randomNum)
                    {
                        index--;
                    }
                }
                info = decisions[decisionCache[index]];
                return info;
            }
        }


        #endregion

    }
}

/*
 * Runs callbacks after a number of Update calls (frame tasks) or after an amount of accumulated
 * deltaTime (second tasks). Update counts every pending task down, moves the tasks that are due
 * into a separate list, and only then calls them. Callbacks can therefore add new tasks without
 * changing the list that is being scanned.
 */
using System.Collections.Generic;
namespace BattleSystem {
    /// <summary>
    /// 延迟执行: 若干帧或若干秒后执行回调, 同一次更新中到期的按加入顺序执行
    /// </summary>
    public class DelayFrameRunner {

        private class Task {
            public bool ByFrame;
            /// <summary>
            /// Counts down by 1 per Update for frame tasks, or by deltaTime for second tasks. The
            /// task is due once this is 0 or less.
            /// </summary>
            public double Remain;   // 剩余帧数或秒数
            public CallBack Action;
        }

        private List<Task> tasks = new List<Task>();
        /// <summary>
        /// Scratch list of tasks that are due in the current Update. It is emptied at the end of
        /// every Update.
        /// </summary>
        private List<Task> due = new List<Task>();

        // frames 帧后执行 (1 = 下一帧)
        public void Add(int frames, CallBack callback) {
            // Any frames value of 1 or less runs on the next Update, because one subtraction
            // already brings Remain to 0 or below.
            tasks.Add(new Task() { ByFrame = true, Remain = frames, Action = callback });
        }

        public void AddSeconds(double seconds, CallBack callback) {
            // With deltaTime 1/30 and seconds 0.05, Remain is about 0.0167 after the first Update
            // and about -0.0167 after the second, so the callback runs in the second Update.
            tasks.Add(new Task() { ByFrame = false, Remain = seconds, Action = callback });
        }

        /// <summary>由场景每帧调用一次, deltaTime 为该帧时长(秒)</summary>
        public void Update(double deltaTime) {
            // i only advances when the task stays, because RemoveAt shifts the next task into slot
            // i.
            for (int i = 0; i < tasks.Count; ) {
                Task t = tasks[i];
                t.Remain -= t.ByFrame ? 1 : deltaTime;
                if (t.Remain <= 0) {
                    // Due tasks are kept in the order they were added, so callbacks run in that
                    // order.
                    due.Add(t);
                    tasks.RemoveAt(i);
                } else {
                    i++;
                }
            }
            // 回调中新加的任务从下一帧起计时
            for (int i = 0; i < due.Count; i++) {
                due[i].Action();
            }
            due.Clear();
        }
    }
}

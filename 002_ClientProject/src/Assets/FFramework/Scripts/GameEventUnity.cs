/*
 * Component keeping a multicast listener chain per key. AddEvent appends a listener to a key's
 * chain, and DispatchEvent invokes the whole chain in the order it was added.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FFramework
{
    /// <summary>
    /// 可派发事件的组件: 监听者收到派发时的参数
    /// </summary>
    public class GameEventUnity : MonoBehaviour
    {
        private Dictionary<object, CallBack<object[]>> mListeners = new Dictionary<object, CallBack<object[]>>();

        /// <summary>
        /// 监听事件
        /// </summary>
        public void AddEvent(object evt, CallBack<object[]> listener)
        {
            CallBack<object[]> listeners;
            mListeners.TryGetValue(evt, out listeners);
            // For a new key TryGetValue leaves null, and null plus listener yields just the
            // listener; adding the same listener twice makes it run twice.
            mListeners[evt] = listeners + listener;
        }

        /// <summary>
        /// 派发事件给它的监听者
        /// </summary>
        public void DispatchEvent(object evt, params object[] args)
        {
            CallBack<object[]> listeners;
            // Dispatching a key with no listeners does nothing.
            if (mListeners.TryGetValue(evt, out listeners))
            {
                listeners(args);
            }
        }
    }
}

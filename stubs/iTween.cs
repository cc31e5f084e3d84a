// Stand-in for iTween (outside code, used by the project as FFramework.iTween): ValueTo, Hash and EaseType,
// which FUIProgressLong calls. ValueTo adds a tween component to the target; the host's Update messages step it
// by Time.deltaTime, each step sending "onupdate" with the current value (the last step: the "to" value);
// then the tween removes itself and calls the "f_oncomplete" callback.
// Only the linear ease exists here, and there is no time scale, so "easetype" and "ignoretimescale" change nothing.
using System;
using System.Collections;
using UnityEngine;

namespace FFramework
{
    public class iTween : MonoBehaviour
    {
        public enum EaseType { linear }

        float from, to, time, elapsed;
        string onUpdate;
        CallBack onComplete;

        public static Hashtable Hash(params object[] args)
        {
            Hashtable hash = new Hashtable();
            // An odd count throws here. iTween logs an error and returns null instead.
            for (int i = 0; i < args.Length; i += 2)
                hash[args[i]] = args[i + 1];
            return hash;
        }

        public static void ValueTo(GameObject target, Hashtable args)
        {
            iTween tween = target.AddComponent<iTween>();
            tween.from = Convert.ToSingle(args["from"]);
            tween.to = Convert.ToSingle(args["to"]);
            tween.time = Convert.ToSingle(args["time"]);
            tween.onUpdate = (string)args["onupdate"];
            tween.onComplete = (CallBack)args["f_oncomplete"];
        }

        void Update()
        {
            elapsed += Time.deltaTime;
            gameObject.SendMessage(onUpdate, Mathf.Lerp(from, to, time > 0 ? elapsed / time : 1f));
            if (elapsed < time)
                return;
            GameObject.Destroy(this);
            onComplete();
        }
    }
}

/*
 * Callback helpers over Unity coroutines. Each wait starts a coroutine that yields the given
 * object and then runs an action held in a mutable refer box. The returned Context shares that
 * box, so Then can append actions to run after the wait even once it has started. MonoBehaviourEx
 * exposes the same helpers as instance methods, and utility builds self-referencing callbacks for
 * loops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine;
using System;

/// <summary>
/// Mutable box around a value. The implicit conversions wrap and unwrap it, so a Context and its
/// coroutine can share one action slot.
/// </summary>
public class refer<T>
{
    public T r;
    public refer(T a)
    {
        r = a;
    }
    public static implicit operator refer<T>(T value)
    {
        return new refer<T>(value);
    }
    public static implicit operator T(refer<T> value)
    {
        return value.r;
    }

}

public static class CoroutineEx
{

    public static IEnumerator CreateCoroutine<T>(T y,refer<System.Action> action)
    {
        yield return y;
        // action.r is read only after the yield, so actions appended by Then in the meantime still
        // run.
        if (action.r != null)
        {
            action.r();
        }
    }

    public static Context StartCoroutine<T>(this MonoBehaviour m, T t, System.Action action)
    {
        // The action is wrapped once, and the same box goes to both the coroutine and the returned
        // Context.
        var a = (refer<System.Action>)action;
        m.StartCoroutine(CreateCoroutine<T>(t, a));
        return new Context(a);
    }

    public static Context WaiteForWWW(this MonoBehaviour m, string url, System.Action<WWW> action = null, System.Action<WWW> errorHandler = null)
    {

        WWW www = new WWW(url);


        return StartCoroutine(m, www, () =>
        {
            if (www.error != null)
            {
                if (errorHandler != null)
                {
                    errorHandler(www);
                }

            }
            else
            {
                if (action != null)
                {
                    action(www);
                }
            }
        });

    }
    public static Context WaiteForTexture(this MonoBehaviour m, string url, System.Action <Texture2D> action, System.Action<WWW> errorHandler = null)
    {
        return m.WaiteForWWW("file://" + url, (www) =>
        {
            if (action != null)
            {
                action(www.texture);
            }

        }, errorHandler);
    }
    public static Context DownLoadTexture(this MonoBehaviour m, string url, System.Action <Texture2D> action, System.Action<WWW> errorHandler = null)
    {
        return m.WaiteForWWW(url, (www) =>
        {
            if (action != null)
                action(www.texture);

        }, errorHandler);
    }
    public static Context DownLoadSprite(this MonoBehaviour m, string url, System.Action <Sprite > action,  System.Action<WWW> errorHandler = null)

    {
        return m.DownLoadTexture(url, (texture)=>{
            // The sprite covers the whole texture, with its pivot at the bottom-left corner.
            Sprite sp = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0,0));
            if(action!=null)
                action(sp);
        }, errorHandler);
    }
    public static Context WaitForEndOfFrame(this MonoBehaviour m,  System.Action action, uint frame=0)
    {
        // frame counts extra frames. Frame 2 chains three end-of-frame waits, decrementing until 0
        // runs the action.
        return m.StartCoroutine(new WaitForEndOfFrame(), frame == 0? action:
            () => m.WaitForEndOfFrame(action,frame -1)
            );

    }
    public static Context WaitForSeconds(this MonoBehaviour m, float time, System.Action action)
    {
        
        return m.StartCoroutine(new WaitForSeconds(time), action);
    }

    public static  Context repeat(this MonoBehaviour m, float time, System.Action action)
    {
        // Reschedules itself after each run, so the action repeats every time seconds with no stop
        // condition of its own. The returned Context covers only the first wait.
        return m.StartCoroutine(new WaitForSeconds(time), () => {
            action();
            m.repeat(time, action);
        });
    }
    public class Context
    {
        public refer<System.Action> action;
        public Context(refer<System.Action> action)
        {
            this.action = action;
        }
        public Context Then(System.Action action)
        {
            var f = this.action.r;
            // Captures the previous action in f and replaces it with one that runs f and then the
            // new action, so repeated Then calls run in call order.
            this.action.r = () => { if (f != null) f(); if (action != null) action(); };
            return this;
        }
        public Context WaiteForWWW(MonoBehaviour m, string url, System.Action<WWW> action = null, System.Action<WWW> errorHandler = null)
        {
            // Each chained variant starts its wait only when the earlier actions have run.
            return Then(() => m.WaiteForWWW(url, action, errorHandler));
        }
        public Context WaitForEndOfFrame(MonoBehaviour m, System.Action action, uint frame = 0)
        {
            return Then(() => m.WaitForEndOfFrame(action, frame));
        }
        public Context WaitForSeconds(MonoBehaviour m, float time, System.Action action)
        {
            return Then(() => m.WaitForSeconds(time, action));
        }


    }

}
public class MonoBehaviourEx : MonoBehaviour
{
    public CoroutineEx.Context WaiteForWWW(string url, System.Action<WWW> action = null, System.Action<WWW> errorHandler = null)
    {
        return CoroutineEx.WaiteForWWW(this, url, action, errorHandler);
    }
    public CoroutineEx.Context WaiteForTexture(string url, System.Action<Texture2D> action, System.Action<WWW> errorHandler = null)
    {
        return CoroutineEx.WaiteForTexture(this, url, action, errorHandler);
    }
    public CoroutineEx.Context WaitForEndOfFrame(System.Action action, uint frame = 0)
    {
        return CoroutineEx.WaitForEndOfFrame(this, action, frame);
    }

    public CoroutineEx.Context WaitForSeconds(float time, System.Action action)
    {
        return CoroutineEx.WaitForSeconds(this, time, action);
    }

    public CoroutineEx.Context repeat(float time, System.Action action)
    {
        return CoroutineEx.repeat(this, time, action);
    }
}
public class utility
{
    public static System.Action Lambda(System.Action<System.Action> a)
    {
        // Each call passes the body a fresh wrapper for itself, so the body can schedule itself
        // again, as global.letterStateOn does.
        return () => a(Lambda(a));
    }
    public static System.Action<T> Lambda<T>(System.Action<T, System.Action<T>> a)
    {
        // Same as above, for a body that takes an argument it can pass on when it calls itself
        // again.
        return (T t) => a(t, Lambda(a));
    }
}

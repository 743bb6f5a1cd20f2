/*
 * Maps string names to delegates of several shapes in one dictionary: immediate actions, coroutine
 * actions returning IEnumerator, and value-returning requests, each with or without one argument.
 * Register methods store a delegate under a name, and a later registration of the same name
 * replaces it whatever its shape. Has methods test for the name. Do and GetValue methods fetch the
 * delegate as the expected type and invoke it, so a name must be registered before it is invoked.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DORNEMEX.UI.MachUI
{
public class MessageHandlerRegistry
{
    public delegate IEnumerator CrtAction ();
    public delegate IEnumerator CrtAction<T> (T t);

    private Dictionary<string,object> m_dict;

    public MessageHandlerRegistry ()
    {
        m_dict = new Dictionary<string,object>();
    }

    private void register_x (string name, object o) 
    {
        m_dict[name] = o;
    }
    
    /// <summary>
    /// Tests only whether the name is present and does not check T, so a name registered with any
    /// delegate shape counts as present.
    /// </summary>
    private bool has_t<T> (string name) where T : class 
    {
        return m_dict.ContainsKey (name);
    }

    /// <summary>
    /// An unknown name makes the indexer throw KeyNotFoundException; a delegate of another shape
    /// comes back null from the as cast, and the caller then throws NullReferenceException when
    /// invoking it.
    /// </summary>
    private T find_t<T> (string name) where T : class 
    {
        var t = m_dict[name] as T;
        return t;
    }



    public void RegisterImmediateAction (string name, Action a) 
    {
        register_x (name, a);
    }

    public void RegisterImmediateAction<T> (string name, Action<T> a) 
    {
        register_x (name, a);
    }


    public void RegisterAction (string name, CrtAction a) 
    {
        register_x (name, a);
    }

    public void RegisterAction<T> (string name, CrtAction<T> a) 
    {
        register_x (name, a);
    }


    public void RegisterRequest<TResult> (string name, Func<TResult> f) 
    {
        register_x(name, f);
    }

    public void RegisterRequest<T, TResult> (string name, Func<T, TResult> f) 
    {
        register_x(name, f);
    }



    public bool HasImmediateAction (string name) 
    {
        return has_t <Action> (name);
    }

    public bool HasImmediateAction<T> (string name, T t) 
    {
        return has_t<Action<T>> (name);
    }


    public bool HasAction (string name) 
    {
        return has_t<CrtAction> (name);
    }

    public bool HasAction<T> (string name, T t) 
    {
        return has_t<CrtAction<T>> (name);
    }



    public void DoImmediateAction(string name) 
    {
        var a = find_t<Action> (name);
        a();
    }

    public void DoImmediateAction<T>(string name, T t) 
    {
        var a = find_t<Action<T>> (name);
        a(t);
    }


    /// <summary>
    /// Hands the delegate's enumerator back without stepping it; the caller drives it, for example
    /// by yielding it from a coroutine.
    /// </summary>
    public IEnumerator DoAction (string name) 
    {
        var a = find_t<CrtAction> (name);
        return a ();
    }

    public IEnumerator DoAction<T> (string name, T t) 
    {
        var a = find_t<CrtAction<T>> (name);
        return a (t);
    }



    public TResult GetValue<TResult>(string name) 
    {
        var f = find_t<Func<TResult>> (name);
        var t = f ();
        return t;
    }

    public TResult GetValue<T, TResult>(string name, T t) 
    {
        var f = find_t<Func<T, TResult>> (name);
        var t_r = f (t);
        return t_r;
    }

}
}

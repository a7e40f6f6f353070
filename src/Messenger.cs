/*
 * Routes named broadcasts to listeners held per delegate type. Each closed MessengerBase type
 * keeps one static NamedDelegateHolder, created on first use and registered with MessageSystem,
 * whose Clear methods then reach every such holder at once. The Messenger classes look up the
 * listener for a name and invoke it, throwing only when RequireReceiver is asked for and none is
 * found. GlobalMessenger keeps its own holder of static-method Action listeners that is not
 * registered with MessageSystem, so only its own Clear empties it.
 */
using System;
using System.Collections.Generic;


public static class MessageSystem
{
	static List<IClear> _messengers = new List<IClear>();
	
    internal static void Register(IClear m)
	{
        if (m == null)
			throw new ArgumentNullException();
		// Registering the same holder twice is ignored, so Clear reaches it only once.
		if (!_messengers.Contains(m))
			_messengers.Add(m);
	}

    public static void Clear()
	{
		foreach (var m in _messengers)
			m.Clear();
	}

    public static void Clear(string name)
	{
		foreach (var m in _messengers)
			m.Clear(name);
	}

}

public class MessengerBase<DelegateType> where DelegateType : class
{
    /// <summary>
    /// Static per closed generic type: Messenger&lt;int&gt; and Messenger&lt;string&gt; each get
    /// their own holder, and Messenger shares the one for MessengerBase&lt;Action&gt;.
    /// </summary>
    static NamedDelegateHolder<DelegateType> _holder;

	static MessengerBase()
	{
       MessengerBase<DelegateType>.Init();
	}

    static void Init()
    {
        // The null check means repeated calls from the static constructor and each public method
        // create and register the holder only once.
        if (_holder == null) {
            _holder = new NamedDelegateHolder<DelegateType>();
            MessageSystem.Register( _holder );
        }
    }

    public static void AddListener(string name, DelegateType function)
    {
        Init();
        _holder.AddListener( name, function );
    }

    public static bool RemoveListener(string name, DelegateType function)
    {
        Init();
        return _holder.RemoveListener( name, function );
    }

    protected static DelegateType GetListener(string name)
    {
        Init();
        return _holder.GetListener( name );
    }
}

public static class GlobalMessenger 
{
    static NamedDelegateHolder<Action> _holder = new NamedDelegateHolder<Action>();
    
    public static void AddListener(string name, Action function)
    {
        if (function == null) {
            throw new ArgumentNullException( "function" );
        }
        // Target is null for delegates to static methods, so listeners bound to an instance are
        // rejected.
        if (function.Target != null) {
            throw new ArgumentException("Delegate must points to static method", "function");
        }
        _holder.AddListener( name, function );
    }

    public static bool RemoveListener(string name, Action function)
    {
        return _holder.RemoveListener(name, function);
    }

    private static Action GetListener(string name)
    {
        return _holder.GetListener( name );
    }

    public static void Broadcast(string name, MessengerMode mode = MessengerMode.DontRequireReceiver)
    {
        var listener = GetListener( name );
        // By default, a name with no listener is silently ignored.
        if (listener == null && mode == MessengerMode.RequireReceiver) {
            throw new InvalidOperationException("Receiver for message '" + name + "' not found.");
        }
        if (listener != null) {
            listener();
        }
    }

    public static void Clear() 
    {
        _holder.Clear();
    }
}


public sealed class Messenger : MessengerBase< Action>
{
    public static void Broadcast(string name, MessengerMode mode = MessengerMode.DontRequireReceiver)
	{
        var listener = GetListener(name);
        if (listener == null && mode == MessengerMode.RequireReceiver) {
            throw new InvalidOperationException("Receiver for message '" + name + "' not found.");
        }
        if (listener != null) {
            listener();
        }
	}
}

public sealed class Messenger<T> : MessengerBase<Action<T>>
{
	public static void Broadcast(string name, T param, MessengerMode mode = MessengerMode.DontRequireReceiver)
	{
        var listener = GetListener(name);
        // Listener lookup and the receiver check match the other Broadcast overloads; only the
        // arguments passed differ.
        if (listener == null && mode == MessengerMode.RequireReceiver) {
            throw new InvalidOperationException("Receiver for message '" + name + "' not found.");
        }
        if (listener != null) {
            listener( param );
        }
	}	
}

public sealed class Messenger<T, T1> : MessengerBase<Action<T, T1>>
{
    public static void Broadcast( string name, T param, T1 param1, MessengerMode mode = MessengerMode.DontRequireReceiver)
    {
        var listener = GetListener( name );
        if (listener == null && mode == MessengerMode.RequireReceiver) {
            throw new InvalidOperationException( "Receiver for message '" + name + "' not found." );
        }
        if (listener != null) {
            listener( param, param1 );
        }
    }
}

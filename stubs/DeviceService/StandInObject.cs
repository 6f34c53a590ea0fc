// Stand-in for the peripheral device service (a Windows COM server that can't be had here).
// Not the real service: a property bag per device object, late-bound like IDispatch (member names
// case-insensitive), whose writes raise the matching "<name>Changed" event.
using System.Dynamic;

namespace DeviceService.Stub;

/// <summary>
/// One late-bound service object. A member that was set reads back its value; a member never set
/// reads as the default of the type it is converted to; "+=" on any other member subscribes to the
/// event of that name. Setting a value raises "&lt;name&gt;Changed" with it when it differs.
/// getX()/setX(v) calls read and write the member X unless a method is registered under that name;
/// getX(i)/setX(i, v) read and write the member X{i}, and the write raises "XChanged" with i and v.
/// </summary>
public class StandInObject : DynamicObject
{
    private readonly Dictionary<string, object> _values = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, EventSlot> _events = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, Func<object[], object>> _methods = new(StringComparer.OrdinalIgnoreCase);

    public object this[string name]
    {
        get
        {
            lock (_values)
            {
                return _values.TryGetValue(name, out var value) ? value : null;
            }
        }
        set => Set(name, value);
    }

    /// <summary>
    /// Registers a method that the broker calls by name.
    /// </summary>
    public void Method(string name, Func<object[], object> body) => _methods[name] = body;

    /// <summary>
    /// Writes a member as the device would, raising its Changed event when the value differs.
    /// </summary>
    public void Set(string name, object value)
    {
        bool changed;
        lock (_values)
        {
            changed = !_values.TryGetValue(name, out var old) || !Equals(old, value);
            _values[name] = value;
        }
        if (changed)
        {
            Raise(name + "Changed", value);
        }
    }

    /// <summary>
    /// Raises the event of that name on every subscriber.
    /// </summary>
    public void Raise(string eventName, params object[] args)
    {
        EventSlot slot;
        lock (_events)
        {
            _events.TryGetValue(eventName, out slot);
        }
        slot?.Invoke(args);
    }

    public override bool TryGetMember(GetMemberBinder binder, out object result)
    {
        lock (_values)
        {
            if (_values.TryGetValue(binder.Name, out result))
            {
                return true;
            }
        }
        lock (_events)
        {
            if (!_events.TryGetValue(binder.Name, out var slot))
            {
                slot = new EventSlot();
                _events[binder.Name] = slot;
            }
            result = slot;
        }
        return true;
    }

    public override bool TrySetMember(SetMemberBinder binder, object value)
    {
        if (value is EventSlot slot)
        {
            lock (_events)
            {
                _events[binder.Name] = slot;
            }
        }
        else
        {
            Set(binder.Name, value);
        }
        return true;
    }

    public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
    {
        if (_methods.TryGetValue(binder.Name, out var body))
        {
            result = body(args);
            return true;
        }
        string name = binder.Name;
        if (name.StartsWith("get", StringComparison.OrdinalIgnoreCase) && args.Length == 0)
        {
            result = this[name.Substring(3)];
            return true;
        }
        if (name.StartsWith("set", StringComparison.OrdinalIgnoreCase) && args.Length == 1)
        {
            Set(name.Substring(3), args[0]);
            result = null;
            return true;
        }
        if (name.StartsWith("get", StringComparison.OrdinalIgnoreCase) && args.Length == 1)
        {
            result = this[name.Substring(3) + args[0]] ?? new EventSlot();
            return true;
        }
        if (name.StartsWith("set", StringComparison.OrdinalIgnoreCase) && args.Length == 2)
        {
            Set(name.Substring(3) + args[0], args[1]);
            Raise(name.Substring(3) + "Changed", args[0], args[1]);
            result = null;
            return true;
        }
        // An unregistered call answers like a member never set: the default of what it is read as.
        result = new EventSlot();
        return true;
    }
}

/// <summary>
/// The subscribers of one event. Read as a value, it converts to the default of the target type,
/// so a member that was never set reads as 0, false or null.
/// </summary>
public sealed class EventSlot : DynamicObject
{
    private readonly List<Delegate> _handlers = new();

    public void Invoke(object[] args)
    {
        Delegate[] handlers;
        lock (_handlers)
        {
            handlers = _handlers.ToArray();
        }
        foreach (var handler in handlers)
        {
            handler.DynamicInvoke(args);
        }
    }

    public override bool TryBinaryOperation(BinaryOperationBinder binder, object arg, out object result)
    {
        if (arg is Delegate handler)
        {
            lock (_handlers)
            {
                if (binder.Operation is System.Linq.Expressions.ExpressionType.AddAssign or System.Linq.Expressions.ExpressionType.Add)
                {
                    _handlers.Add(handler);
                }
                else
                {
                    _handlers.Remove(handler);
                }
            }
            result = this;
            return true;
        }
        return base.TryBinaryOperation(binder, arg, out result);
    }

    public override bool TryConvert(ConvertBinder binder, out object result)
    {
        result = binder.Type.IsValueType ? Activator.CreateInstance(binder.Type) : null;
        return true;
    }
}

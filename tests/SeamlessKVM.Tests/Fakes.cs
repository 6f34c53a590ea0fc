using System.Reflection;

namespace SeamlessKVM.Tests;

/// <summary>
/// An interface implemented on the fly: members named in Answers return what they say, the rest
/// return their type's default; a property that is set answers the value set. Stands in for the display manager objects the KVM classes talk to.
/// </summary>
public class Fake : DispatchProxy
{
    public Dictionary<string, Func<object[], object>> Answers { get; } = new();

    public static T Create<T>(Action<Dictionary<string, Func<object[], object>>> answers = null)
    {
        var proxy = DispatchProxy.Create<T, Fake>();
        answers?.Invoke(((Fake)(object)proxy).Answers);
        return proxy;
    }

    protected override object Invoke(MethodInfo targetMethod, object[] args)
    {
        if (targetMethod.Name.StartsWith("set_"))
        {
            var value = args[0];
            Answers[targetMethod.Name[4..]] = _ => value;
            return null;
        }
        var name = targetMethod.Name.StartsWith("get_") ? targetMethod.Name[4..] : targetMethod.Name;
        if (Answers.TryGetValue(name, out var answer)) return answer(args);
        var type = targetMethod.ReturnType;
        return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
    }
}

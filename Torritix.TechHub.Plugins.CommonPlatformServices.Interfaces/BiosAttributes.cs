using System.Collections.Generic;

namespace Torritix.TechHub.Plugins.CommonPlatformServices.Interfaces;

/// <summary>One BIOS attribute.</summary>
public interface IBiosAttribute
{
	string Name { get; }
	string DisplayName { get; }
	bool ReadOnly { get; }
	object CurrentValue { get; }
	object DefaultValue { get; }
}

/// <summary>Gets and sets BIOS attributes.</summary>
public interface IBiosConfigAPI
{
	List<IBiosAttribute> GetAllBiosAttributes();
	List<string> GetBiosAttributeNames();
	IBiosAttribute? GetBiosAttribute(string attributeName);
	void SetBiosAttribute(string attributeName, object value);
}

public abstract class BiosAttribute(string name, string displayName, string modifiers, bool readOnly, string helpString) : IBiosAttribute
{
	public string Name { get; } = name;
	public string DisplayName { get; } = displayName;
	public string Modifiers { get; } = modifiers;
	public bool ReadOnly { get; } = readOnly;
	public string HelpString { get; } = helpString;
	public abstract object CurrentValue { get; }
	public abstract object DefaultValue { get; }
}

/// <summary>An attribute that takes one of a list of values.</summary>
public abstract class PossibleValuesEnumerationAttribute(string name, string displayName, string modifiers, bool readOnly, string helpString, List<string> possibleValues)
	: BiosAttribute(name, displayName, modifiers, readOnly, helpString)
{
	public List<string> PossibleValues { get; } = possibleValues ?? new();
}

/// <summary>An integer attribute within bounds, in steps.</summary>
public abstract class PossibleValuesIntegerAttribute(string name, string displayName, string modifiers, bool readOnly, string helpString, uint min, uint max, int step)
	: BiosAttribute(name, displayName, modifiers, readOnly, helpString)
{
	public uint Min { get; } = min;
	public uint Max { get; } = max;
	public int Step { get; } = step;
}

/// <summary>A text attribute within length bounds.</summary>
public abstract class PossibleValuesStringAttribute(string name, string displayName, string modifiers, bool readOnly, string helpString, int minLength, int maxLength)
	: BiosAttribute(name, displayName, modifiers, readOnly, helpString)
{
	public int MinLength { get; } = minLength;
	public int MaxLength { get; } = maxLength;
}

public class EnumerationAttribute(string name, string displayName, string modifiers, List<string> valueModifiers, bool readOnly, string helpString,
	string defaultValue, string currentValue, List<string> possibleValues, string instanceName)
	: PossibleValuesEnumerationAttribute(name, displayName, modifiers, readOnly, helpString, possibleValues)
{
	public List<string> ValueModifiers { get; } = valueModifiers;
	public string InstanceName { get; } = instanceName;
	public override object CurrentValue => currentValue;
	public override object DefaultValue => defaultValue;
}

public class IntegerAttribute(string name, string displayName, string modifiers, bool readOnly, string helpString,
	uint defaultValue, uint currentValue, uint lowerBound, uint upperBound, int scalarIncrement)
	: PossibleValuesIntegerAttribute(name, displayName, modifiers, readOnly, helpString, lowerBound, upperBound, scalarIncrement)
{
	public override object CurrentValue => currentValue;
	public override object DefaultValue => defaultValue;
}

public class StringAttribute(string name, string displayName, string modifiers, bool readOnly, string helpString,
	string defaultValue, string currentValue, int minLength, int maxLength)
	: PossibleValuesStringAttribute(name, displayName, modifiers, readOnly, helpString, minLength, maxLength)
{
	public override object CurrentValue => currentValue;
	public override object DefaultValue => defaultValue;
}

/// <summary>The status codes of the BIOS attribute set call.</summary>
public enum SuccessStatus
{
	Success = 0,
	Failed = 1,
	InvalidParameter = 2,
	AccessDenied = 3,
	NotSupported = 4,
	MemoryError = 5,
	ProtocolError = 6,
}

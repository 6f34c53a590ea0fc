using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.TransmissionData;

namespace Torritix.TechHub.Common;

/// <summary>
/// Encapsulates data to be transmitted, including client information, required payload units, and configuration.
/// </summary>
[SuppressMessage("Naming", "CA1716:Identifiers should not match keywords", Justification = "This is the name used by v3 and we must preserve")]
public abstract class TransmissionDataUnit
{
	/// <summary>
	/// FormatVersion member needed for serialization purposes.
	/// </summary>
	public Version FormatVersion = new(3, 0, 0);

	/// <summary>
	/// Initializes a new instance of the <see cref="TransmissionDataUnit"/> class.
	/// </summary>
	/// <param name="data">Data to be transmitted.</param>
	/// <param name="id">Transmission id.</param>
	/// <param name="creationTime">Time when unit was created.</param>
	protected TransmissionDataUnit(BaseTransmissionData data, TransmissionId id, DateTimeOffset creationTime)
	{
		this.Data = data;
		this.Id = id;
		this.CreationTime = creationTime;
	}

	/// <summary>
	/// Gets the id of this transmission.
	/// </summary>
	public TransmissionId Id { get; init; }

	/// <summary>
	/// Gets the time when the unit was created.
	/// </summary>
	public DateTimeOffset CreationTime { get; init; }

    /// <summary>
    /// Gets the transmission data. This can be either a single transmission payload, or an aggregated big one.
    /// </summary>
    public virtual BaseTransmissionData Data { get; init; }

    /// <summary>
    /// Dynamically create TransmissionDataUnit with the specified data, id, and creationTime.
    /// </summary>
    /// <param name="data">Transmission data.</param>
    /// <param name="id">Transmission id.</param>
    /// <param name="creationTime">Time when unit was created.</param>
    /// <returns>TransmissionDataUnit instance.</returns>
    /// <exception cref="ArgumentNullException">data is null.</exception>
    /// <exception cref="InvalidOperationException">Failed to create.</exception>
    public static TransmissionDataUnit Create(BaseTransmissionData data, TransmissionId id, DateTimeOffset creationTime)
	{
		// This check must come before GetType, which needs an instance.
		ArgumentNullException.ThrowIfNull(data, nameof(data));

		// The runtime type is used, not the static one. So an aggregate passed as
		// BaseTransmissionData still yields TransmissionDataUnit<AggregateTransmissionData>, which
		// SplitAggregate expects.
		var unitType = data.GetType();

		// because BaseTransmissionData is abstract, we need to use reflection to create
		// TransmissionDataUnit specifically based on the type of data
		var transmissionDataUnitType = typeof(TransmissionDataUnit<>).MakeGenericType(unitType);
		// This binds to the generic type's (data, id, creationTime) constructor. A signature
		// mismatch throws here rather than returning null.
		var instance = Activator.CreateInstance(transmissionDataUnitType, data, id, creationTime);
		var dataUnit = instance as TransmissionDataUnit;

		return dataUnit ?? throw new InvalidOperationException("Failed to create TransmissionDataUnitV2 instance.");
	}

	/// <summary>
	/// Create a new TransmissionDataUnit instance.
	/// </summary>
	/// <param name="data">Transmission data.</param>
	/// <param name="creationTime">Time when unit was created.</param>
	/// <returns>TransmissionDataUnit instance.</returns>
	public static TransmissionDataUnit Create(BaseTransmissionData data, DateTimeOffset creationTime)
	{
		// Plain data gets a fresh GUID id. An aggregate instead gets an id derived from the ids of
		// its children.
		TransmissionId id = GuidIdentifier<TransmissionId>.New();

		if (data is AggregateTransmissionData aggregate)
		{
			id = AggregateTransmissionId.New(aggregate.TransmissionUnits.Select(x => x.Id));
		}

		return Create(data, id, creationTime);
	}
}

/// <summary>
/// Encapsulates transmission data to be transmitted, including client information, required payload units, and configuration.
/// </summary>
/// <typeparam name="TData">The type of <see cref="BaseTransmissionData"/> contained in this unit.</typeparam>
public class TransmissionDataUnit<TData>(TData data, TransmissionId id, DateTimeOffset creationTime)
	: TransmissionDataUnit(data, id, creationTime)
	where TData : BaseTransmissionData
{
	/// <summary>
	/// Gets the one time use payload.
	/// </summary>
	public new TData Data
	{
		// The cast holds because Create picks TData from the data's runtime type.
		get => (TData)base.Data;
		init => base.Data = value;
	}

	/// <summary>
	/// Splits the aggregate transmission unit into one unit per contained transmission data.
	/// If any of the child transmission data is another aggregate transmission data, its children are walked as well.
	/// Each transmission data is included only once.
	/// </summary>
	/// <param name="dataUnit">Aggregate transmission data unit that needs to be split.</param>
	/// <returns>List of transmission data units that have been split from the input.</returns>
	public static IReadOnlyList<TransmissionDataUnit<TransmissionData>> SplitAggregate(TransmissionDataUnit<AggregateTransmissionData> dataUnit)
	{
		var output = new List<TransmissionData>();
		// A stack gives a depth-first walk in which children are taken last-first. Units [A, B]
		// come out as [B, A].
		var stack = new Stack<BaseTransmissionData>(dataUnit.Data.TransmissionUnits);
		var visited = new HashSet<TransmissionId>();
		while (stack.Count > 0)
		{
			var next = stack.Pop();

			if (next == null)
			{
				continue;
			}

			// Deduplication is by Id, not by reference. Data reached through two aggregates, or
			// through a cycle, is emitted once and cannot loop forever.
			if (!visited.Add(next.Id))
			{
				continue;
			}

			// Only TransmissionData is emitted. Aggregates contribute only their children, and
			// other BaseTransmissionData kinds are dropped.
			if (next is TransmissionData x)
			{
				output.Add(x);
			}

			if (next is not AggregateTransmissionData aggregate)
			{
				continue;
			}

			foreach (var child in aggregate.TransmissionUnits)
			{
				stack.Push(child);
			}
		}

		// Find all the unique output transmission datas
		var distinctOutput = new List<TransmissionDataUnit<TransmissionData>>();
		foreach (var d in output)
		{
			// Each split unit keeps its own Id. It takes the aggregate unit's creation time only
			// when the data carries none.
			distinctOutput.Add((TransmissionDataUnit<TransmissionData>)TransmissionDataUnit.Create(d, d.Id, d.CreationTime ?? dataUnit.CreationTime));
		}

		return distinctOutput;
	}
}

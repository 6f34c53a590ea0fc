/*
 * Exposes the implementer's dependency rules as an enumerable sequence.
 */
using System.Collections.Generic;

namespace Torritix.TechHub.Metadata.Interfaces;

public interface IDependencyRules
{
  IEnumerable<DependencyRulesBase> DependencyRules { get; }
}

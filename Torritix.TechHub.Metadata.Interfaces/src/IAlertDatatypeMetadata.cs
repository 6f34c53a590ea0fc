/*
 * Metadata for an alert datatype, which adds its dependency rules, a parameters Type, default
 * alert parameters and alert kind.
 */
using System;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.Metadata.Interfaces;

public interface IAlertDatatypeMetadata : IDatatypeMetadata, IDependencyRules
{
  Type AlertParametersType { get; }

  IAlertParameters DefaultAlertParameters { get; }

  AlertType AlertType { get; }
}

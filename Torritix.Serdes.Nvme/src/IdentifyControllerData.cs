/*
 * Computes the protobuf wire size of an IdentifyControllerData message, and merges one instance
 * into another, either from a second instance or from a coded input stream. CalculateSize and the
 * instance MergeFrom walk the same fields in the same order. Both treat a scalar, string or bytes
 * field holding its zero or empty value as absent. They treat a message field as present whenever
 * its backing reference is non-null. The repeated power-state list and the unknown-field set are
 * handled by library helpers in both paths.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Torritix.Serdes.Nvme {

  #region Messages
  public sealed partial class IdentifyControllerData : pb::IMessage<IdentifyControllerData> {

    /// <summary>
    /// Returns how many bytes this message takes in protobuf wire format by adding, for each
    /// present field, its tag size plus its payload size. A message with every field at its default
    /// and no unknown fields yields 0. Nested messages are sized through ComputeMessageSize, which
    /// calls their own CalculateSize, so every call walks the whole message tree.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // The running total is an int, so it cannot represent encodings of 2 GiB or more, which is
      // also the protobuf message size limit.
      int size = 0;
      // Zero is the proto3 default and is not written, so it adds nothing; any other value costs a
      // one-byte tag plus its varint. Example: PciVendorId = 300 needs 9 bits, which is two 7-bit
      // varint bytes, so this adds 1 + 2 = 3. A negative int32 is sign-extended to ten varint
      // bytes and adds 11.
      if (PciVendorId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(PciVendorId);
      }
      if (PciSubsystemVendorId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(PciSubsystemVendorId);
      }
      // Empty strings are skipped; otherwise the size is a length-prefix varint plus the UTF-8
      // byte count, not the character count. Example: "ABC" gives 1 + 3 = 4 payload bytes, plus
      // the one-byte tag, so it adds 5.
      if (SerialNumber.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(SerialNumber);
      }
      if (ModelNumber.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ModelNumber);
      }
      if (FirmwareRevision.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(FirmwareRevision);
      }
      if (RecommendedArbitrationBurst != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(RecommendedArbitrationBurst);
      }
      if (IeeeOuiIdentifier != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(IeeeOuiIdentifier);
      }
      // Message fields test the backing reference, not the content. A present but empty
      // sub-message therefore still costs its tag plus a one-byte zero length. ComputeMessageSize
      // adds the varint length prefix to the nested message's own size.
      if (fControllerMultiPathIoAndNamespaceSharingCap_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(FControllerMultiPathIoAndNamespaceSharingCap);
      }
      if (MaxDataTransferSize != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MaxDataTransferSize);
      }
      if (ControllerId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(ControllerId);
      }
      if (fVersion_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(FVersion);
      }
      if (Rtd3ResumeLatency != 0) {
        // Unsigned fields use ComputeUInt32Size, which never sign-extends, so the varint is at
        // most five bytes; for example, 1000 takes two bytes and adds 3.
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Rtd3ResumeLatency);
      }
      if (Rtd3EntryLatency != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Rtd3EntryLatency);
      }
      if (fOptionalAsynchronousEventsSupported_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(FOptionalAsynchronousEventsSupported);
      }
      if (fControllerAttributes_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(FControllerAttributes);
      }
      // From here on, tags cost two bytes. A protobuf tag is the field number shifted left three
      // bits and combined with the wire type, and it fits in one varint byte only for field
      // numbers 1 through 15. A field whose number moves across the 15/16 boundary needs this
      // constant to match.
      if (fReadRecoveryLevelsSupported_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(FReadRecoveryLevelsSupported);
      }
      if (ControllerType != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(ControllerType);
      }
      if (FruGloballyUniqueIdentifier.Length != 0) {
        // Bytes fields count the ByteString's length prefix plus its raw length; an empty
        // ByteString is treated as unset and adds nothing.
        size += 2 + pb::CodedOutputStream.ComputeBytesSize(FruGloballyUniqueIdentifier);
      }
      if (CommandRetryDelayTime1 != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(CommandRetryDelayTime1);
      }
      if (CommandRetryDelayTime2 != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(CommandRetryDelayTime2);
      }
      if (CommandRetryDelayTime3 != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(CommandRetryDelayTime3);
      }
      if (fguid_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(Fguid);
      }
      if (fOptionalAdminCommandSupport_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(FOptionalAdminCommandSupport);
      }
      if (AbortCommandLimit != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(AbortCommandLimit);
      }
      if (AsynchronousEventRequestLimit != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(AsynchronousEventRequestLimit);
      }
      if (fFirmwareUpdates_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(FFirmwareUpdates);
      }
      if (fLogPageAttributes_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(FLogPageAttributes);
      }
      if (ErrorLogPageEntries != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(ErrorLogPageEntries);
      }
      if (NumberOfPowerStatesSupport != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(NumberOfPowerStatesSupport);
      }
      if (fAdminVendorSpecificCommandCfg_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(FAdminVendorSpecificCommandCfg);
      }
      if (fAutoPowerStateTransitionAttributes_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(FAutoPowerStateTransitionAttributes);
      }
      if (WarningCompositeTemperatureThreshold != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(WarningCompositeTemperatureThreshold);
      }
      if (CriticalCompositeTemperatureThreshold != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(CriticalCompositeTemperatureThreshold);
      }
      if (MaxTimeForFirmwareActivation != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(MaxTimeForFirmwareActivation);
      }
      if (HostMemoryBufferPreferredSize != 0) {
        size += 2 + pb::CodedOutputStream.ComputeUInt32Size(HostMemoryBufferPreferredSize);
      }
      if (HostMemoryBufferMinSize != 0) {
        size += 2 + pb::CodedOutputStream.ComputeUInt32Size(HostMemoryBufferMinSize);
      }
      // The two NVM capacity fields are carried as bytes. Their double counterparts near the end
      // of the method are sized independently, so either form may be present without the other.
      if (TotalNvmCapacity.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeBytesSize(TotalNvmCapacity);
      }
      if (UnallocatedNvmCapacity.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeBytesSize(UnallocatedNvmCapacity);
      }
      if (fReplayProtectedMemoryBlockSupport_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(FReplayProtectedMemoryBlockSupport);
      }
      if (ExtendedDeviceSelfTestTime != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(ExtendedDeviceSelfTestTime);
      }
      if (fDeviceSelfTestOptions_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(FDeviceSelfTestOptions);
      }
      if (FirmwareUpdateGranularity != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(FirmwareUpdateGranularity);
      }
      if (KeepAliveSupport != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(KeepAliveSupport);
      }
      if (fHostControlledThermalMgmtAttributes_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(FHostControlledThermalMgmtAttributes);
      }
      if (MinThermalMgmtTemperature != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(MinThermalMgmtTemperature);
      }
      if (MaxThermalMgmtTemperature != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(MaxThermalMgmtTemperature);
      }
      if (fSanitizeCap_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(FSanitizeCap);
      }
      if (HostMemoryBufferMinDescriptorEntrySize != 0) {
        size += 2 + pb::CodedOutputStream.ComputeUInt32Size(HostMemoryBufferMinDescriptorEntrySize);
      }
      if (HostMemoryMaxDescriptorsEntries != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(HostMemoryMaxDescriptorsEntries);
      }
      if (NvmSetIdentifierMax != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(NvmSetIdentifierMax);
      }
      if (EnduranceGroupIdentifierMax != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(EnduranceGroupIdentifierMax);
      }
      if (AnaTransitionTime != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(AnaTransitionTime);
      }
      if (fAsymmetricNamespaceAccessCap_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(FAsymmetricNamespaceAccessCap);
      }
      if (AnaGroupIdentifierMax != 0) {
        size += 2 + pb::CodedOutputStream.ComputeUInt32Size(AnaGroupIdentifierMax);
      }
      if (NumberOfAnaGroupIdentifiers != 0) {
        size += 2 + pb::CodedOutputStream.ComputeUInt32Size(NumberOfAnaGroupIdentifiers);
      }
      // The 64-bit unsigned field is compared with 0UL and sized with ComputeUInt64Size. Values of
      // 2^63 and above take the full ten varint bytes, so the field adds 12.
      if (PersistentEventLogSize != 0UL) {
        size += 2 + pb::CodedOutputStream.ComputeUInt64Size(PersistentEventLogSize);
      }
      if (fSubmissionQueueEntrySize_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(FSubmissionQueueEntrySize);
      }
      if (fCompletionQueueEntrySize_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(FCompletionQueueEntrySize);
      }
      if (MaxOutstandingCommands != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(MaxOutstandingCommands);
      }
      if (NumberOfNamespaces != 0) {
        size += 2 + pb::CodedOutputStream.ComputeUInt32Size(NumberOfNamespaces);
      }
      if (fOptionalNvmCommandSupport_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(FOptionalNvmCommandSupport);
      }
      if (fFusedOperationSupport_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(FFusedOperationSupport);
      }
      if (fFormatNvmAttributes_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(FFormatNvmAttributes);
      }
      if (fVolatileWriteCache_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(FVolatileWriteCache);
      }
      if (AtomicWriteUnitNormal != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(AtomicWriteUnitNormal);
      }
      if (AtomicWriteUnitPowerFail != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(AtomicWriteUnitPowerFail);
      }
      if (fNvmVendorSpecificCommandCfg_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(FNvmVendorSpecificCommandCfg);
      }
      if (fNamespaceWriteProtectionCap_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(FNamespaceWriteProtectionCap);
      }
      if (AtomicCompareAndWriteUnit != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(AtomicCompareAndWriteUnit);
      }
      if (fSglSupport_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(FSglSupport);
      }
      if (MaxNumberOfAllowedNamespaces != 0) {
        size += 2 + pb::CodedOutputStream.ComputeUInt32Size(MaxNumberOfAllowedNamespaces);
      }
      if (NvmSubsystemNvmeQualifiedName.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(NvmSubsystemNvmeQualifiedName);
      }
      // The repeated power-state list has no presence check because the library handles every
      // case. The codec supplies the tag and per-element encoding, and an empty list adds 0.
      size += fPowerStateDesc_.CalculateSize(_repeated_fPowerStateDesc_codec);
      if (fVendorSpecificInfo_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(FVendorSpecificInfo);
      }
      // A double is a fixed 64-bit value, so a present one always adds 2 tag bytes plus 8 = 10. In
      // C#, -0.0 == 0D is true, so negative zero is treated as unset and not counted; NaN compares
      // unequal to zero and is counted.
      if (TotalNvmCapacityApproximate != 0D) {
        size += 2 + 8;
      }
      if (UnallocatedNvmCapacityApproximate != 0D) {
        size += 2 + 8;
      }
      // Fields read from input that this type does not recognise are kept in _unknownFields and
      // added to the total, so re-encoding a parsed message keeps them.
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Merges other into this instance field by field. Non-default scalars, strings and bytes in
    /// other replace this instance's values, present sub-messages are merged recursively, the
    /// repeated list is appended to and unknown fields are combined. Zero and empty values in other
    /// are skipped, so a merge never clears a field here. Example: ControllerId = 5 merged with
    /// other.ControllerId = 0 stays 5, while other.ControllerId = 7 yields 7.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(IdentifyControllerData other) {
      // A null source is a no-op rather than an error and leaves every field unchanged.
      if (other == null) {
        return;
      }
      if (other.PciVendorId != 0) {
        PciVendorId = other.PciVendorId;
      }
      if (other.PciSubsystemVendorId != 0) {
        PciSubsystemVendorId = other.PciSubsystemVendorId;
      }
      // Strings replace rather than concatenate, and only when non-empty, so an empty string in
      // other keeps the current value.
      if (other.SerialNumber.Length != 0) {
        SerialNumber = other.SerialNumber;
      }
      if (other.ModelNumber.Length != 0) {
        ModelNumber = other.ModelNumber;
      }
      if (other.FirmwareRevision.Length != 0) {
        FirmwareRevision = other.FirmwareRevision;
      }
      if (other.RecommendedArbitrationBurst != 0) {
        RecommendedArbitrationBurst = other.RecommendedArbitrationBurst;
      }
      if (other.IeeeOuiIdentifier != 0) {
        IeeeOuiIdentifier = other.IeeeOuiIdentifier;
      }
      // When other has this sub-message, an absent one here is first created empty and assigned
      // through the property, then merged into. Fields already set in this sub-message but default
      // in other's therefore survive, rather than the whole sub-message being replaced.
      if (other.fControllerMultiPathIoAndNamespaceSharingCap_ != null) {
        if (fControllerMultiPathIoAndNamespaceSharingCap_ == null) {
          FControllerMultiPathIoAndNamespaceSharingCap = new global::Torritix.Serdes.Nvme.IdentifyControllerData.Types.ControllerMultiPathIoAndNamespaceSharingCap();
        }
        // The merge goes through the getter after the creation step, so it always has a non-null
        // target.
        FControllerMultiPathIoAndNamespaceSharingCap.MergeFrom(other.FControllerMultiPathIoAndNamespaceSharingCap);
      }
      if (other.MaxDataTransferSize != 0) {
        MaxDataTransferSize = other.MaxDataTransferSize;
      }
      if (other.ControllerId != 0) {
        ControllerId = other.ControllerId;
      }
      // Example: if this FVersion is null and other's is set, the result is a new Version instance
      // that holds other's non-default values, not other's own object.
      if (other.fVersion_ != null) {
        if (fVersion_ == null) {
          FVersion = new global::Torritix.Serdes.Nvme.IdentifyControllerData.Types.Version();
        }
        FVersion.MergeFrom(other.FVersion);
      }
      if (other.Rtd3ResumeLatency != 0) {
        Rtd3ResumeLatency = other.Rtd3ResumeLatency;
      }
      if (other.Rtd3EntryLatency != 0) {
        Rtd3EntryLatency = other.Rtd3EntryLatency;
      }
      if (other.fOptionalAsynchronousEventsSupported_ != null) {
        if (fOptionalAsynchronousEventsSupported_ == null) {
          FOptionalAsynchronousEventsSupported = new global::Torritix.Serdes.Nvme.IdentifyControllerData.Types.OptionalAsynchronousEventsSupported();
        }
        FOptionalAsynchronousEventsSupported.MergeFrom(other.FOptionalAsynchronousEventsSupported);
      }
      if (other.fControllerAttributes_ != null) {
        if (fControllerAttributes_ == null) {
          FControllerAttributes = new global::Torritix.Serdes.Nvme.IdentifyControllerData.Types.ControllerAttributes();
        }
        FControllerAttributes.MergeFrom(other.FControllerAttributes);
      }
      if (other.fReadRecoveryLevelsSupported_ != null) {
        if (fReadRecoveryLevelsSupported_ == null) {
          FReadRecoveryLevelsSupported = new global::Torritix.Serdes.Nvme.IdentifyControllerData.Types.ReadRecoveryLevelsSupported();
        }
        FReadRecoveryLevelsSupported.MergeFrom(other.FReadRecoveryLevelsSupported);
      }
      if (other.ControllerType != 0) {
        ControllerType = other.ControllerType;
      }
      if (other.FruGloballyUniqueIdentifier.Length != 0) {
        FruGloballyUniqueIdentifier = other.FruGloballyUniqueIdentifier;
      }
      if (other.CommandRetryDelayTime1 != 0) {
        CommandRetryDelayTime1 = other.CommandRetryDelayTime1;
      }
      if (other.CommandRetryDelayTime2 != 0) {
        CommandRetryDelayTime2 = other.CommandRetryDelayTime2;
      }
      if (other.CommandRetryDelayTime3 != 0) {
        CommandRetryDelayTime3 = other.CommandRetryDelayTime3;
      }
      // The Fguid sub-message is checked through its own backing field fguid_, separately from the
      // FruGloballyUniqueIdentifier bytes field above. Both may be present, and each is merged
      // under its own rule.
      if (other.fguid_ != null) {
        if (fguid_ == null) {
          Fguid = new global::Torritix.Serdes.Nvme.IdentifyControllerData.Types.MFruGloballyUniqueIdentifier();
        }
        Fguid.MergeFrom(other.Fguid);
      }
      if (other.fOptionalAdminCommandSupport_ != null) {
        if (fOptionalAdminCommandSupport_ == null) {
          FOptionalAdminCommandSupport = new global::Torritix.Serdes.Nvme.IdentifyControllerData.Types.OptionalAdminCommandSupport();
        }
        FOptionalAdminCommandSupport.MergeFrom(other.FOptionalAdminCommandSupport);
      }
      if (other.AbortCommandLimit != 0) {
        AbortCommandLimit = other.AbortCommandLimit;
      }
      if (other.AsynchronousEventRequestLimit != 0) {
        AsynchronousEventRequestLimit = other.AsynchronousEventRequestLimit;
      }
      if (other.fFirmwareUpdates_ != null) {
        if (fFirmwareUpdates_ == null) {
          FFirmwareUpdates = new global::Torritix.Serdes.Nvme.IdentifyControllerData.Types.FirmwareUpdates();
        }
        FFirmwareUpdates.MergeFrom(other.FFirmwareUpdates);
      }
      if (other.fLogPageAttributes_ != null) {
        if (fLogPageAttributes_ == null) {
          FLogPageAttributes = new global::Torritix.Serdes.Nvme.IdentifyControllerData.Types.LogPageAttributes();
        }
        FLogPageAttributes.MergeFrom(other.FLogPageAttributes);
      }
      if (other.ErrorLogPageEntries != 0) {
        ErrorLogPageEntries = other.ErrorLogPageEntries;
      }
      if (other.NumberOfPowerStatesSupport != 0) {
        NumberOfPowerStatesSupport = other.NumberOfPowerStatesSupport;
      }
      if (other.fAdminVendorSpecificCommandCfg_ != null) {
        if (fAdminVendorSpecificCommandCfg_ == null) {
          FAdminVendorSpecificCommandCfg = new global::Torritix.Serdes.Nvme.IdentifyControllerData.Types.AdminVendorSpecificCommandCfg();
        }
        FAdminVendorSpecificCommandCfg.MergeFrom(other.FAdminVendorSpecificCommandCfg);
      }
      if (other.fAutoPowerStateTransitionAttributes_ != null) {
        if (fAutoPowerStateTransitionAttributes_ == null) {
          FAutoPowerStateTransitionAttributes = new global::Torritix.Serdes.Nvme.IdentifyControllerData.Types.AutoPowerStateTransitionAttributes();
        }
        FAutoPowerStateTransitionAttributes.MergeFrom(other.FAutoPowerStateTransitionAttributes);
      }
      // Only zero is skipped for signed fields, so a negative threshold in other is non-zero and
      // is copied.
      if (other.WarningCompositeTemperatureThreshold != 0) {
        WarningCompositeTemperatureThreshold = other.WarningCompositeTemperatureThreshold;
      }
      if (other.CriticalCompositeTemperatureThreshold != 0) {
        CriticalCompositeTemperatureThreshold = other.CriticalCompositeTemperatureThreshold;
      }
      if (other.MaxTimeForFirmwareActivation != 0) {
        MaxTimeForFirmwareActivation = other.MaxTimeForFirmwareActivation;
      }
      if (other.HostMemoryBufferPreferredSize != 0) {
        HostMemoryBufferPreferredSize = other.HostMemoryBufferPreferredSize;
      }
      if (other.HostMemoryBufferMinSize != 0) {
        HostMemoryBufferMinSize = other.HostMemoryBufferMinSize;
      }
      if (other.TotalNvmCapacity.Length != 0) {
        TotalNvmCapacity = other.TotalNvmCapacity;
      }
      if (other.UnallocatedNvmCapacity.Length != 0) {
        UnallocatedNvmCapacity = other.UnallocatedNvmCapacity;
      }
      if (other.fReplayProtectedMemoryBlockSupport_ != null) {
        if (fReplayProtectedMemoryBlockSupport_ == null) {
          FReplayProtectedMemoryBlockSupport = new global::Torritix.Serdes.Nvme.IdentifyControllerData.Types.ReplayProtectedMemoryBlockSupport();
        }
        FReplayProtectedMemoryBlockSupport.MergeFrom(other.FReplayProtectedMemoryBlockSupport);
      }
      if (other.ExtendedDeviceSelfTestTime != 0) {
        ExtendedDeviceSelfTestTime = other.ExtendedDeviceSelfTestTime;
      }
      if (other.fDeviceSelfTestOptions_ != null) {
        if (fDeviceSelfTestOptions_ == null) {
          FDeviceSelfTestOptions = new global::Torritix.Serdes.Nvme.IdentifyControllerData.Types.DeviceSelfTestOptions();
        }
        FDeviceSelfTestOptions.MergeFrom(other.FDeviceSelfTestOptions);
      }
      if (other.FirmwareUpdateGranularity != 0) {
        FirmwareUpdateGranularity = other.FirmwareUpdateGranularity;
      }
      if (other.KeepAliveSupport != 0) {
        KeepAliveSupport = other.KeepAliveSupport;
      }
      if (other.fHostControlledThermalMgmtAttributes_ != null) {
        if (fHostControlledThermalMgmtAttributes_ == null) {
          FHostControlledThermalMgmtAttributes = new global::Torritix.Serdes.Nvme.IdentifyControllerData.Types.HostControlledThermalMgmtAttributes();
        }
        FHostControlledThermalMgmtAttributes.MergeFrom(other.FHostControlledThermalMgmtAttributes);
      }
      if (other.MinThermalMgmtTemperature != 0) {
        MinThermalMgmtTemperature = other.MinThermalMgmtTemperature;
      }
      if (other.MaxThermalMgmtTemperature != 0) {
        MaxThermalMgmtTemperature = other.MaxThermalMgmtTemperature;
      }
      if (other.fSanitizeCap_ != null) {
        if (fSanitizeCap_ == null) {
          FSanitizeCap = new global::Torritix.Serdes.Nvme.IdentifyControllerData.Types.SanitizeCap();
        }
        FSanitizeCap.MergeFrom(other.FSanitizeCap);
      }
      if (other.HostMemoryBufferMinDescriptorEntrySize != 0) {
        HostMemoryBufferMinDescriptorEntrySize = other.HostMemoryBufferMinDescriptorEntrySize;
      }
      if (other.HostMemoryMaxDescriptorsEntries != 0) {
        HostMemoryMaxDescriptorsEntries = other.HostMemoryMaxDescriptorsEntries;
      }
      if (other.NvmSetIdentifierMax != 0) {
        NvmSetIdentifierMax = other.NvmSetIdentifierMax;
      }
      if (other.EnduranceGroupIdentifierMax != 0) {
        EnduranceGroupIdentifierMax = other.EnduranceGroupIdentifierMax;
      }
      if (other.AnaTransitionTime != 0) {
        AnaTransitionTime = other.AnaTransitionTime;
      }
      if (other.fAsymmetricNamespaceAccessCap_ != null) {
        if (fAsymmetricNamespaceAccessCap_ == null) {
          FAsymmetricNamespaceAccessCap = new global::Torritix.Serdes.Nvme.IdentifyControllerData.Types.AsymmetricNamespaceAccessCap();
        }
        FAsymmetricNamespaceAccessCap.MergeFrom(other.FAsymmetricNamespaceAccessCap);
      }
      if (other.AnaGroupIdentifierMax != 0) {
        AnaGroupIdentifierMax = other.AnaGroupIdentifierMax;
      }
      if (other.NumberOfAnaGroupIdentifiers != 0) {
        NumberOfAnaGroupIdentifiers = other.NumberOfAnaGroupIdentifiers;
      }
      // Any non-zero value, including ulong.MaxValue, overwrites the current one; 0UL leaves it
      // unchanged.
      if (other.PersistentEventLogSize != 0UL) {
        PersistentEventLogSize = other.PersistentEventLogSize;
      }
      if (other.fSubmissionQueueEntrySize_ != null) {
        if (fSubmissionQueueEntrySize_ == null) {
          FSubmissionQueueEntrySize = new global::Torritix.Serdes.Nvme.IdentifyControllerData.Types.SubmissionQueueEntrySize();
        }
        FSubmissionQueueEntrySize.MergeFrom(other.FSubmissionQueueEntrySize);
      }
      if (other.fCompletionQueueEntrySize_ != null) {
        if (fCompletionQueueEntrySize_ == null) {
          FCompletionQueueEntrySize = new global::Torritix.Serdes.Nvme.IdentifyControllerData.Types.CompletionQueueEntrySize();
        }
        FCompletionQueueEntrySize.MergeFrom(other.FCompletionQueueEntrySize);
      }
      if (other.MaxOutstandingCommands != 0) {
        MaxOutstandingCommands = other.MaxOutstandingCommands;
      }
      if (other.NumberOfNamespaces != 0) {
        NumberOfNamespaces = other.NumberOfNamespaces;
      }
      if (other.fOptionalNvmCommandSupport_ != null) {
        if (fOptionalNvmCommandSupport_ == null) {
          FOptionalNvmCommandSupport = new global::Torritix.Serdes.Nvme.IdentifyControllerData.Types.OptionalNvmCommandSupport();
        }
        FOptionalNvmCommandSupport.MergeFrom(other.FOptionalNvmCommandSupport);
      }
      if (other.fFusedOperationSupport_ != null) {
        if (fFusedOperationSupport_ == null) {
          FFusedOperationSupport = new global::Torritix.Serdes.Nvme.IdentifyControllerData.Types.FusedOperationSupport();
        }
        FFusedOperationSupport.MergeFrom(other.FFusedOperationSupport);
      }
      if (other.fFormatNvmAttributes_ != null) {
        if (fFormatNvmAttributes_ == null) {
          FFormatNvmAttributes = new global::Torritix.Serdes.Nvme.IdentifyControllerData.Types.FormatNvmAttributes();
        }
        FFormatNvmAttributes.MergeFrom(other.FFormatNvmAttributes);
      }
      if (other.fVolatileWriteCache_ != null) {
        if (fVolatileWriteCache_ == null) {
          FVolatileWriteCache = new global::Torritix.Serdes.Nvme.IdentifyControllerData.Types.VolatileWriteCache();
        }
        FVolatileWriteCache.MergeFrom(other.FVolatileWriteCache);
      }
      if (other.AtomicWriteUnitNormal != 0) {
        AtomicWriteUnitNormal = other.AtomicWriteUnitNormal;
      }
      if (other.AtomicWriteUnitPowerFail != 0) {
        AtomicWriteUnitPowerFail = other.AtomicWriteUnitPowerFail;
      }
      if (other.fNvmVendorSpecificCommandCfg_ != null) {
        if (fNvmVendorSpecificCommandCfg_ == null) {
          FNvmVendorSpecificCommandCfg = new global::Torritix.Serdes.Nvme.IdentifyControllerData.Types.NvmVendorSpecificCommandCfg();
        }
        FNvmVendorSpecificCommandCfg.MergeFrom(other.FNvmVendorSpecificCommandCfg);
      }
      if (other.fNamespaceWriteProtectionCap_ != null) {
        if (fNamespaceWriteProtectionCap_ == null) {
          FNamespaceWriteProtectionCap = new global::Torritix.Serdes.Nvme.IdentifyControllerData.Types.NamespaceWriteProtectionCap();
        }
        FNamespaceWriteProtectionCap.MergeFrom(other.FNamespaceWriteProtectionCap);
      }
      if (other.AtomicCompareAndWriteUnit != 0) {
        AtomicCompareAndWriteUnit = other.AtomicCompareAndWriteUnit;
      }
      if (other.fSglSupport_ != null) {
        if (fSglSupport_ == null) {
          FSglSupport = new global::Torritix.Serdes.Nvme.IdentifyControllerData.Types.SglSupport();
        }
        FSglSupport.MergeFrom(other.FSglSupport);
      }
      if (other.MaxNumberOfAllowedNamespaces != 0) {
        MaxNumberOfAllowedNamespaces = other.MaxNumberOfAllowedNamespaces;
      }
      if (other.NvmSubsystemNvmeQualifiedName.Length != 0) {
        NvmSubsystemNvmeQualifiedName = other.NvmSubsystemNvmeQualifiedName;
      }
      // Power-state descriptors are appended, not replaced: merging a source with 2 entries into a
      // target with 3 leaves 5. Merging the same source twice duplicates its entries, and an empty
      // list in other adds nothing.
      fPowerStateDesc_.Add(other.fPowerStateDesc_);
      if (other.fVendorSpecificInfo_ != null) {
        if (fVendorSpecificInfo_ == null) {
          FVendorSpecificInfo = new global::Torritix.Serdes.Nvme.IdentifyControllerData.Types.VendorSpecificInfo();
        }
        FVendorSpecificInfo.MergeFrom(other.FVendorSpecificInfo);
      }
      // This uses the same zero test as CalculateSize: other's -0.0 counts as unset and is not
      // copied, while NaN is copied.
      if (other.TotalNvmCapacityApproximate != 0D) {
        TotalNvmCapacityApproximate = other.TotalNvmCapacityApproximate;
      }
      if (other.UnallocatedNvmCapacityApproximate != 0D) {
        UnallocatedNvmCapacityApproximate = other.UnallocatedNvmCapacityApproximate;
      }
      // UnknownFieldSet.MergeFrom is static and returns the combined set, so its result has to be
      // stored back into _unknownFields. Unknown fields from other are added to this instance's
      // own instead of replacing them.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Parses protobuf wire data from input into this instance. ReadRawMessage reads fields up to
    /// the end of the available input or the stream's current limit, without expecting a leading
    /// length prefix. It applies the usual parse rules: later scalar values overwrite earlier ones,
    /// sub-messages merge, repeated entries append and unrecognised tags go to the unknown-field
    /// set.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Existing values are not cleared first, so calling this on a populated instance merges the
      // parsed data into it rather than replacing it.
      input.ReadRawMessage(this);
    }
  }

  #endregion
}

#endregion Designer generated code

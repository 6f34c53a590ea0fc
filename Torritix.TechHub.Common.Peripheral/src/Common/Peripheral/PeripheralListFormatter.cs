/*
 * Builds views of a device list under one peripheral item name. Item ids are that name plus each
 * device's list position, with the bare name first, so a name p with two devices gives p, p.0 and
 * p.1. GetDeviceItemsEx instead copies each device's id, name and model into a Device.
 */
using Torritix.TechHub.Sdk.Common.Identifiers;
using JalraRix.DPeM.Broker;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torritix.TechHub.Common.Peripheral;

public class PeripheralListFormatter
{
    public PeripheralListFormatter(string peripheralItem, IList<IDevice> peripheralList) =>
        (_peripheralItem, _peripheralList) = (peripheralItem, peripheralList);

    public IEnumerable<ItemId> GetItemIdList()
        => new List<ItemId>(){new ItemId(_peripheralItem)}.Concat(GetDeviceItemIdList());

    public String[] GetDeviceItems() => GetDeviceItemIdList().Select(o=>o.ToString()).ToArray();

    public IList<Device> GetDeviceItemsEx() =>
        _peripheralList.Select(x=>new Device(){DeviceId = x.Id.ToString(), DeviceName = x.Name, ModelNumber = x.ModelNumber}).ToList();

    private IList<ItemId> GetDeviceItemIdList()
    {
        IList<ItemId> ItemIdList = new List<ItemId>();
        for (int i = 0; i < _peripheralList.Count(); i++)
        {
            ItemIdList.Add(new PeripheralItemId(_peripheralItem, i).ToItemId());
        }
        return ItemIdList;
    }

    private readonly string _peripheralItem;
    private readonly IList<IDevice> _peripheralList;
}

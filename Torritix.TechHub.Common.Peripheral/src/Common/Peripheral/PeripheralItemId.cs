using Torritix.TechHub.Sdk.Common.Identifiers;
using System;
using System.Linq;

namespace Torritix.TechHub.Common.Peripheral;

public class PeripheralItemId {

	public PeripheralItemId(ItemId item) {

		// Expected item pattern is peripherals.<type>.<pairing slot index> or peripherals.<type>
		// Basename is peripherals.<type>, and itemIndex is the pairing slot, if present.
		ItemName = item.ToString();
		var idParts = ItemName.Split('.');
		try {

			// Convert.ToInt32 accepts a signed last segment, so "a.-1" yields index -1 with
			// HasItemIndex true. An out-of-range number throws OverflowException, which is not
			// caught.
			ItemIndex = Convert.ToInt32(idParts[idParts.Count() - 1]);
			HasItemIndex = true;
			BaseName = idParts[0];
			// Rejoins every part except the last. For example, "peripherals.mouse.2" gives
			// BaseName "peripherals.mouse" and index 2.
			for (var idx = 1; idx < idParts.Count() - 1; idx++) {
				BaseName += "." + idParts[idx];
			}
		}
		catch ( FormatException ) {
			// The last part the item type, so no item index.
			ItemIndex = -1;
			HasItemIndex = false;
			BaseName = ItemName;
		}
	}

	public PeripheralItemId(string baseName, Int32 itemIndex = -1) {

		BaseName = baseName;
		ItemIndex = itemIndex;
		// Negative indexes mean no slot, so the name is the base name alone.
		if (ItemIndex >= 0) {
			ItemName = BaseName + "." + ItemIndex.ToString();
			HasItemIndex = true;
		}
		else {
			ItemName = BaseName;
			HasItemIndex = false;
		}
	}

	public bool HasItemIndex { get; private set; }
	public Int32 ItemIndex { get; private set; }
	public string ItemName { get; private set; }
	public string BaseName { get; private set; }
	public ItemId ToItemId() => new ItemId(ItemName);


}

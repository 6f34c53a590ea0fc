/*
 * Declares an interface for reading and writing the list of integer keys bound to a numbered
 * hotkey function.
 */
using DdmCommon;              using DDMextension.Utility;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json.Linq;
using System.IO.Pipes;
using System.Security.Principal;
using System.Windows;
using Newtonsoft.Json;

namespace DDMextension.SeamlessKVM.Wrappers
{
    public interface IDDMUserSettingsWrapper
    {
        List<int> getHotKey(int function);
        bool setHotKey(int function, List<int> keys);
    }
}

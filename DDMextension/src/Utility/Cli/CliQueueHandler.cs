using System.Collections.Concurrent;
using DorreTia.Utility;
using System.Text.Json;
using Newtonsoft.Json;
using DorreTia;
using System.Runtime.CompilerServices;
using FortifyUtils.BrokenAccess;
using DalroVan;

namespace DDMextension.Utility.Cli
{
}

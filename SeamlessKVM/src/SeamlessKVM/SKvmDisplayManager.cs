/*
 * Declares an empty abstract base class that only subclasses can construct.
 */
namespace SeamlessKVM;

using SeamlessKVM.Common;
using SeamlessKVM.Utils;
using System.Security.Policy;
using System.Windows.Forms;

public abstract class SKvmDisplayManager {
    protected SKvmDisplayManager() { }
}

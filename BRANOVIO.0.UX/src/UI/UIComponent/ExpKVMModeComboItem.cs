namespace BRANOVIO._0_UX.UI.UIComponent
{
    /// <summary>
    /// An entry of the KVM page's mode box: the KVM type (the box's SelectedValuePath "mode") and
    /// its shown name (DisplayMemberPath "displayString").
    /// </summary>
    public class ExpKVMModeComboItem
    {
        public global::DorreTia.Utility.KVM.KVMType mode { get; }
        public string displayString { get; }

        public ExpKVMModeComboItem(global::DorreTia.Utility.KVM.KVMType mode, string displayString)
        {
            this.mode = mode;
            this.displayString = displayString;
        }
    }
}

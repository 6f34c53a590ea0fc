/*
 * Asks whether an existing file at the destination path should be overwritten, offering No, Yes or
 * All, and writes the choice back into the argument object the caller passed in.
 */
using System.Windows;
using System.Windows.Controls;
using DorreTia.Utility;
using SeamlessKVM.Common;

namespace BRANOVIO._0_UX.UI.UIComponent.NetworkKVM;

/// <summary>
///     Interaction logic for NetworkKVMFileOverwritePrompt.xaml
/// </summary>
public partial class NetworkKvmFileOverwritePrompt : Window
{
    public SKvmFileOverwritePromptArg Arg = new SKvmFileOverwritePromptArg();
    public NetworkKvmFileOverwritePrompt(SKvmFileOverwritePromptArg arg)
    {
        InitializeComponent();
        Arg = arg;
        var translation = LanguageLibrary.FindResourceString("OverwritePrompt");
        // A missing resource string stays null; otherwise its XXX placeholder becomes the
        // destination path.
        translation = translation?.Replace("XXX", Arg.DestPath);
        DescriptionTextBlock.Text = translation;
    }

    private void NoButton_Click(object sender, RoutedEventArgs e)
    {
        Arg.Result = SKvmFileOverwritePromptArg.OverwriteResult.No;
        // Setting DialogResult closes a window opened with ShowDialog and hands this value back to
        // the caller.
        DialogResult = false;
    }
    private void YesButton_Click(object sender, RoutedEventArgs e)
    {
        Arg.Result = SKvmFileOverwritePromptArg.OverwriteResult.Yes;
        DialogResult = true;
    }
    private void AllButton_Click(object sender, RoutedEventArgs e)
    {
        // Yes and All both set DialogResult true, so callers must read Arg.Result to tell them
        // apart.
        Arg.Result = SKvmFileOverwritePromptArg.OverwriteResult.All;
        DialogResult = true;
    }
}

/*
 * Holds one action's metadata as a value type whose setters are private. The category string is
 * converted to an ActionCategory, and static GUID strings identify the built-in keystroke,
 * open-file, open-folder and open-web-page actions.
 */
using JalraRix.DPeM.Broker.COM;
using System.Collections.Generic;

namespace JalraRix.DPeM.Broker;

internal struct AssignableAction : IAssignableAction
{
    public static string AssignKeystrokeActionGuid = @"{972768F6-0B38-4086-AA36-6136EC1AE3F5}";
    public static string OpenFileActionGuid = @"{E6305556-7F78-4274-9DC7-14FA69278574}";
    public static string OpenFolderActionGuid = @"{BE925104-C9AD-4AF7-AA66-DBC8D9694E79}";
    public static string OpenWebPageActionGuid = @"{D8642FB9-1B1F-45D5-8D70-B0C54B651098}";

    public string Guid { get; private set; }

    public ActionCategory CategoryId { get; private set; }

    public string Name { get; private set; }

    public string DataOnPress { get; private set; }

    public string DataOnRelease { get; private set; }

    public string DisplayData { get; private set; }

    public IEnumerable<string> DefaultSuggestedFor { get; private set; }

    /// <summary>
    /// Every field is copied straight from the metadata action except Category.
    /// </summary>
    public AssignableAction(Metadata.IO.Action attributes)
    {
        Guid = attributes.Guid;
        Name = attributes.Name;
        DataOnPress = attributes.DataOnPress;
        DataOnRelease = attributes.DataOnRelease;
        DisplayData = attributes.DisplayData;
        DefaultSuggestedFor = attributes.DefaultSuggestedFor;
        // ParseCategoryId turns the category string into the enum. AppProfile checks this value
        // against Application to exclude such actions from the global profile.
        CategoryId = ActionCategoryParser.ParseCategoryId(attributes.Category);
    }
}

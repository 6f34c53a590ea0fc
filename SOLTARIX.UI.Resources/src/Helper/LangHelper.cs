namespace SOLTARIX.UI.Resources.Helper
{
    /// <summary>
    /// The UI's strings by key, e.g. LangHelper.Instance["WiredConnection"]; a key the resources
    /// don't hold reads as itself.
    /// </summary>
    public class LangHelper
    {
        public static LangHelper Instance { get; } = new LangHelper();

        public string this[string key] => Resources.ResourceManager.GetString(key, Resources.Culture) ?? key;
    }
}

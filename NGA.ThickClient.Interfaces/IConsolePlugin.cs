namespace NGA.ThickClient.Interfaces
{
  /// <summary>
  /// A console plugin that adds to the console's chrome (such as the gear menu) and shows no page.
  /// </summary>
  public interface IConsolePlugin
  {
  }
}

namespace ClusterHost
{
    internal interface ICommandUtils
    {
    }
}

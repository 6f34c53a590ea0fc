namespace AuthHandlers
{
    internal interface IConnectionHandler
    {
    }
}

namespace Torritix.TechHub.Commodity
{
    /// <summary>
    /// Possible access made to a Commodity Member.
    /// </summary>
    internal enum MemberKind
    {
        Get = 1,
        Set,
        Add,
        Remove,
        /// <summary>
        /// The proxy never creates Invoke, because plain methods are rejected when the member table
        /// is built.
        /// </summary>
        Invoke
    }
    
    internal record CommodityMember(
        /// <summary>
        /// The name of the member as defined in the interface.
        /// </summary>
        string Name,

        /// <summary>
        /// The member kind.
        /// </summary>
        MemberKind Kind,

        /// <summary>
        /// The type of the commodity interface.
        /// </summary>
        Type InterfaceType,

        /// <summary>
        /// The type of the parameter to be used with this member. This will be the event type with EventHandler.
        /// Only support one parameter for each member
        /// </summary>
        Type ParameterOrReturnType
    );
}

/*
 * Holds two unsigned process IDs: an owner and its child.
 */
namespace App.Kvm
{
    internal struct ProcessPair
    {
        public uint ownerpid;

        public uint childpid;
    }
}

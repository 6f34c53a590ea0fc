/*
 * A boundary that never reports the pointer at an edge, never hands over, and whose Reset does
 * nothing.
 */
using SeamlessKVM.Common;
using SeamlessKVM.Monitor;
using App.Kvm;

namespace AuthHandlers
{
    internal class NullBoundary : ClusterHost.IBoundary
    {
        public bool IsInBoundary(int x, int y) {
            return false; 
        }

        public ClusterHost.CrossingResult GetCrossing(int x, int y) {
            return new ClusterHost.CrossingResult() { Crossed = false };
        }

        public void Reset() { }
    }
}

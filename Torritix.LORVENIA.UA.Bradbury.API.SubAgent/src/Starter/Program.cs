/*
 * Entry point: starts the sub-agent and exits once StartSubAgent returns; arguments are ignored.
 */
using Torritix.LORVENIA.UA.Bradbury.API.SubAgent;


namespace Torritix.LORVENIA.UA.Bradbury.API.SubAgent.Starter
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            BradburyAPISubAgent.StartSubAgent();
        }
    }
}

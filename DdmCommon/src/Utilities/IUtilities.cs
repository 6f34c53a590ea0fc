/*
 * Contracts for closing the app and for running an async operation synchronously within a timeout.
 */
using System;
using System.Threading.Tasks;

namespace DdmCommon.Utilities
{
    public interface IMisc
    {
        void CloseApp();
    }

    public interface ISyncOverAsync
    {
        void Run(Func<Task> asyncOperation, int timeout);
        T Run<T>(Func<Task<T>> asyncOperation, int timeout);
    }
}

/*
 * Contract for a link that starts and stops, sends a typed command and waits up to a timeout for
 * the matching typed response, sends responses and handles state-machine input, reporting errors,
 * changes and incoming commands through events.
 */
using SoltarixJsonCommon;
using System;
using System.Collections.Generic;

namespace DdmCommon
{
    public interface IDdmAccess
    {
        event EventHandler<Exception> ErrorOccurred;
        event EventHandler<IDdmNotification> DdmChanged;
        event EventHandler<IDDM_COMMAND> CommandReceived;

        int CurrentMonitorIndex { get; }
        List<IMonitorInfo> MonitorInfos { get; } // may be cached

        bool Start();
        bool Stop();
        TResponse SendCommandAndWaitForResponse<TCommand, TResponse>(TCommand command, int timeout) where TCommand : IDDM_COMMAND where TResponse : IDDM_RESPONSE;
        bool SendResponse(IDDM_RESPONSE response);
        void Handle(IStateMachInput input);
    }
}

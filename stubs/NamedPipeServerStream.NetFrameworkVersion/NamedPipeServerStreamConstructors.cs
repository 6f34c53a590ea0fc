// Stand-in for the NamedPipeServerStream.NetFrameworkVersion package, which no registry here serves:
// its one factory, handed on to the framework's NamedPipeServerStreamAcl.
namespace System.IO.Pipes
{
    public static class NamedPipeServerStreamConstructors
    {
        public static NamedPipeServerStream New(string pipeName, PipeDirection direction, int maxNumberOfServerInstances,
            PipeTransmissionMode transmissionMode, PipeOptions options, int inBufferSize, int outBufferSize, PipeSecurity pipeSecurity)
        {
            return NamedPipeServerStreamAcl.Create(pipeName, direction, maxNumberOfServerInstances, transmissionMode, options,
                inBufferSize, outBufferSize, pipeSecurity);
        }
    }
}

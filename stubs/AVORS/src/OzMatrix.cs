// Stub: stands in for the cloud service's shared types (AVORS.MatrixAuth.Data, OzMatrixData).
namespace AVORS.MatrixAuth.Data
{
    public enum Errors
    {
        Success,
        AccessDenied
    }
}

namespace OzMatrixData
{
    public enum OzDevConnectionState
    {
        Disconnected,
        Connecting,
        Connected
    }
}

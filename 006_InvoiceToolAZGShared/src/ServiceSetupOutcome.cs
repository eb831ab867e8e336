/*
 * Ten named results; Success is 0, so a default-initialized value reads as Success.
 */
namespace PrisaRel;

public enum ServiceSetupOutcome
{
    Success,
    Cancelled,
    Failed,
    FailedLogon,
    FailedStartTimeout,
    FailedMarkedForDelete,
    InvalidCredentials,
    CredentialsRejected,
    SystemUnsupported,
    NotRegistered
}

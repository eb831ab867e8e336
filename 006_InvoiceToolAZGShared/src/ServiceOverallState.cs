/*
 * Declares eight states numbered zero to seven; OptionOff is the default.
 */
namespace PrisaRel;

public enum ServiceOverallState
{
    OptionOff,
    NoServiceNoProcessing,
    ExternalWithoutService,
    Misconfigured,
    Stopped,
    RunningNoHeartbeat,
    RunningOptionOff,
    Healthy
}

/*
 * Keeps paired current and previous snapshots of several kinds of service state, plus the service
 * client given at construction; the constructor seeds some of the pairs and then calls ax and bh.
 */
using Ixledor.ServiceComms.IxledorNOWServiceClient;

internal sealed partial class IxledorStateTracker
{
    /// <summary>
    /// Static, so one value is shared by every tracker instance rather than held per instance.
    /// </summary>
    private static int sharedCounter;
    private IxledorWCFClient client;
    private IxledorState currentState;
    private IxledorState previousState;
    private HotspotSettings currentHotspotSettings;
    private HotspotSettings previousHotspotSettings;
    private SharingStatus currentSharingStatus;
    private SharingStatus previousSharingStatus;
    private PowerManagementState currentPowerState;
    private PowerManagementState previousPowerState;
    private PausePolicy currentPausePolicy;
    private PausePolicy previousPausePolicy;
    private IxledorNOWClientData[] currentClients;
    private IxledorNOWClientData[] previousClients;
    private bool currentFlag;
    private bool previousFlag;
    private NxDomainState currentNxDomainState;
    private NxDomainState previousNxDomainState;

    /// <summary>
    /// Stores the service client and gives both snapshot sides the same starting flag and NX-domain
    /// values.
    /// </summary>
    public IxledorStateTracker(IxledorWCFClient wcfClient)
    {
        client = wcfClient;
        currentFlag = false;
        previousFlag = false;
        currentNxDomainState = NxDomainState.Enabled;
        previousNxDomainState = NxDomainState.Enabled;
        // Called only after the flag and NX-domain pairs are set, so ax and bh already see those
        // starting values.
        ax();
        bh();
    }
}

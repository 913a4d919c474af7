/*
 * Numbers the stages of a SecuPass change from GettingUser at 0 to ChangeSuccessful at 12. Because
 * each value is explicit, the numbers stay fixed if members are reordered, and a new stage needs
 * an unused number.
 */
namespace QuadaRio.Models.Enums
{
    /// <summary>
    /// Different statuses for progress events when changing the SecuPass
    /// </summary>
    public enum SecuPassChangeStatus
    {
        GettingUser = 0,
        DeletingObsoleteKeys = 1,
        CreatingNewKeyPair = 2,
        LockingPublicKey = 3,
        GettingAccessDescriptors = 4,
        GettingDecryptedPrivateKey = 5,
        CloningAccessDescriptors = 6,
        SavingClonedAccessDescriptors = 7,
        UpdatingKeyPair = 8,
        DeletingOldKeys = 9,
        UnlockingPublicKey = 10,
        RefreshingUser = 11,
        ChangeSuccessful = 12
    }
}

/*
 * Signature for a callback that receives a StorageCommitmentClient.
 */
namespace CapSure2.Dicom
{
    public delegate void StorageCommitmentCallback(StorageCommitmentClient client);
}

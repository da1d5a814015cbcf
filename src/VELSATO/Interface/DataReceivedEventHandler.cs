/*
 * Handler signature for data-received events, whose arguments CXoneComm.HandleReceivedData reads.
 */
namespace VELSATO.Interface
{
    public delegate void DataReceivedEventHandler(object sender, DataReceivedEventArgs e);
}

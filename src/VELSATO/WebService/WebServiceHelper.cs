/*
 * Returns the IP address of the client that sent the current WCF request, read from the incoming
 * message's remote endpoint property.
 */
using System.Web;
using System.ServiceModel;
using System.ServiceModel.Channels;


namespace VELSATO.WebService
{
    public static class WebServiceHelper
    {
        public static string IPFromWsClient()
        {
            // This works only while a WCF operation is being handled.
            OperationContext context = OperationContext.Current;
            MessageProperties prop = context.IncomingMessageProperties;
            RemoteEndpointMessageProperty endpoint = prop[RemoteEndpointMessageProperty.Name]
                as RemoteEndpointMessageProperty;
            return endpoint.Address;
        }
    }
}

/*
 * Web service result codes: zero means no error, and failures are negative, down to -999.
 */
namespace VELSATO.WebService.Ixnetia
{
    using Network;

    public enum WSError
    {
        no_error = 0,
        no_auth = -1,
        no_data = -2,
        unknown_card = -3,
        unknown_address = -4,
        unknown_error = -999
    }
}

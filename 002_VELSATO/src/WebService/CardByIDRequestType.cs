/*
 * Three ID field kinds, with walletIDField as the default zero value.
 */
namespace VELSATO.WebService
{
    public enum CardByIDRequestType
    {
        walletIDField,
        chipIDField,
        rfIDField
    }
}

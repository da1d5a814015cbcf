/*
 * Three web service kinds, with UniCardServiceV2 as the default zero value.
 */
namespace VELSATO.WebService
{
    public enum WebServiceTypes
    {
        UniCardServiceV2,
        CampusCardService,
        RewriteService
    }
}

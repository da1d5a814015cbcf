namespace VELSATO.WebService
{
    /// <summary>
    /// The UniGarmeza web service type: the Velrenex campus-card client (WebServiceVelrenexCard), which the
    /// first commit holds under that name and which nothing else creates.
    /// </summary>
    public class WebServiceUniGarmeza : WebServiceVelrenexCard
    {
        public WebServiceUniGarmeza(string Url, string User, string Password) : base(Url, User, Password)
        {
        }
    }
}

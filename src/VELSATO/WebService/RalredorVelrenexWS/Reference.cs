namespace VELSATO.WebService.RalredorVelrenexWS
{
    using System.CodeDom.Compiler;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <remarks />
    [GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
    public delegate void getPersonCompletedEventHandler(object sender, getPersonCompletedEventArgs e);

    /// <remarks />
    [GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
    public delegate void getValidatorDataCompletedEventHandler(object sender, getValidatorDataCompletedEventArgs e);

    /// <remarks />
    [GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
    public delegate void setCardnrCompletedEventHandler(object sender, setCardnrCompletedEventArgs e);
}

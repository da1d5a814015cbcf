namespace VELSATO.WebService.HSObrimex
{
    using System.CodeDom.Compiler;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <remarks />
    [GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void confirmValidationCompletedEventHandler(object sender, confirmValidationCompletedEventArgs e);

    /// <remarks />
    [GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void getPersonDataCompletedEventHandler(object sender, getPersonDataCompletedEventArgs e);

    /// <remarks />
    [GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void getVersionCompletedEventHandler(object sender, getVersionCompletedEventArgs e);

    /// <remarks />
    [GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void registerCardDataCompletedEventHandler(object sender, registerCardDataCompletedEventArgs e);

    /// <remarks />
    [GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void requestValidationCompletedEventHandler(object sender, requestValidationCompletedEventArgs e);
}

namespace VELSATO.WebService.SelneLixWS
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <remarks />
    [GeneratedCode("System.Web.Services", "4.7.3056.0")]
    public delegate void getCardnrCompletedEventHandler(object sender, getCardnrCompletedEventArgs e);

    /// <remarks />
    [GeneratedCode("System.Web.Services", "4.7.3056.0")]
    public delegate void getPersonCompletedEventHandler(object sender, getPersonCompletedEventArgs e);

    /// <remarks />
    [GeneratedCode("System.Web.Services", "4.7.3056.0")]
    public delegate void getValidatorDataCompletedEventHandler(object sender, getValidatorDataCompletedEventArgs e);

    /// <remarks />
    [GeneratedCode("System.Web.Services", "4.7.3056.0")]
    public delegate void setCardnrCompletedEventHandler(object sender, AsyncCompletedEventArgs e);

    /// <remarks />
    [GeneratedCode("System.Web.Services", "4.7.3056.0")]
    public delegate void setSportDataCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
}

namespace VELSATO.WebService.TELDEVO
{
    using System.CodeDom.Compiler;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <remarks />
    [GeneratedCodeAttribute("System.Web.Services", "4.6.79.0")]
    public delegate void GetPersonDataCompletedEventHandler(object sender, GetPersonDataCompletedEventArgs e);

    /// <remarks />
    [GeneratedCodeAttribute("System.Web.Services", "4.6.79.0")]
    public delegate void GetPersonPhotoCompletedEventHandler(object sender, GetPersonPhotoCompletedEventArgs e);

    /// <remarks />
    [GeneratedCodeAttribute("System.Web.Services", "4.6.79.0")]
    public delegate void GetValidationDataCompletedEventHandler(object sender, GetValidationDataCompletedEventArgs e);

    /// <remarks />
    [GeneratedCodeAttribute("System.Web.Services", "4.6.79.0")]
    public delegate void SetCardDataCompletedEventHandler(object sender, SetCardDataCompletedEventArgs e);

    /// <remarks />
    [GeneratedCodeAttribute("System.Web.Services", "4.6.79.0")]
    public delegate void SetPersonPhotoCompletedEventHandler(object sender, SetPersonPhotoCompletedEventArgs e);

    /// <remarks />
    [GeneratedCodeAttribute("System.Web.Services", "4.6.79.0")]
    public delegate void echoTeldevoCompletedEventHandler(object sender, echoTeldevoCompletedEventArgs e);
}
